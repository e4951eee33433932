/*
 * Returns a user ID string alongside the inherited error status.
 */
namespace Renvedor.MobileApplicationV3.Models.Rest
{
    public class UserInfoResponse : BaseResponse
    {
        public string UserID { get; set; }
    }
}
