/*
 * Plain data record with the same fields as the service proxy's Redemption result: a Status flag,
 * error text and member details.
 */
namespace Renvedor.Mobile.Models
{
    public class Redemption
    {
        public bool Status { get; set; }

        public string ErrorMessage { get; set; }

        public string MemberID { get; set; }

        public string Message { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }
    }
}
