/*
 * Pairs the current rewards account with all of the user's accounts and answers two display
 * questions about them.
 */
using System;
using System.Collections.Generic;

namespace Renvedor.MobileApplicationV3.Models.ViewModels.Rewards
{
    public class RewardsViewModel
    { 
        public VkrAccount CurrentRewardsAccount { get; set; }
        public List<VkrAccount> RewardAccounts { get; set; }

        public bool hasOtherAccounts {
            get {
                // True only with two or more accounts; a null list throws.
                if (RewardAccounts.Count > 1) { return true; }
                return false;
            }
        }

        public bool isWithinRenewalDate
        {
            get
            {
                // True when the current account is expired or expires within the next 90 days of
                // local time; CurrentRewardsAccount must be set.
                if ((CurrentRewardsAccount.IsExpired) || (CurrentRewardsAccount.ExpirationDate < DateTime.Now.AddDays(90)))
                {
                    return true;
                }
                return false;
            }
        }
    }
}
