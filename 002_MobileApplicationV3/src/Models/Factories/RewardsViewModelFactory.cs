namespace Renvedor.MobileApplicationV3.Models.Factories
{
    public class RewardsViewModelFactory
    {
        public ViewModels.RewardsViewModel Construct(User user)
        {
            return new ViewModels.RewardsViewModel
            {
                CurrentRewardsAccount = user.CurrentRewardsAccount,
                RewardAccounts = user.RewardsAccounts,
            };
        }
    }
}
