/*
 * Carries the rewards account data under VkrMemberInfo, plus inherited error status.
 */
namespace Renvedor.MobileApplicationV3.Models.Rest
{
    public class GetRewardsInformationResponse : BaseResponse
    {
        public VkrAccount VkrMemberInfo { get; set; }
    }
}
