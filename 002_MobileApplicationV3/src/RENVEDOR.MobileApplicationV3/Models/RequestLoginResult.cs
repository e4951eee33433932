/*
 * Reports the outcome of a login request: success, error text and the user's ID.
 */
namespace Renvedor.MobileApplicationV3.Models
{
    public class RequestLoginResult
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public string UserID { get; set; }
    }
}
