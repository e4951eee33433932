/*
 * Builds a rewards view model by assigning a user's current rewards account and rewards account
 * list to it.
 */
namespace Renvedor.MobileApplicationV3.Models.Factories
{
    public class RewardsViewModelFactory
    {
        public Renvedor.MobileApplicationV3.ViewModels.RewardsViewModel Construct(User user)
        {
            // A null user throws when its first property is read.
            return new Renvedor.MobileApplicationV3.ViewModels.RewardsViewModel
            {
                CurrentRewardsAccount = user.CurrentRewardsAccount,
                RewardAccounts = user.RewardsAccounts,
            };
        }
    }
}
