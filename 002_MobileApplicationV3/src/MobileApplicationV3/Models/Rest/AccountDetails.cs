/*
 * Wraps the User returned for account details, plus the inherited error fields.
 */
namespace Renvedor.MobileApplicationV3.Models.Rest
{
public class GetAccountDetailsResponse : BaseResponse
    {
        public User User {get; set;}
    }
}
