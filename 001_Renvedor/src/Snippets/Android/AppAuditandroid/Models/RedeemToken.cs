/*
 * Holds a redemption token ID, or an error message.
 */
namespace Renvedor.Mobile.Models
{
    public class RedeemToken
    {
        public string TokenID { get; set; }

        public string ErrorMessage { get; set; }
    }
}
