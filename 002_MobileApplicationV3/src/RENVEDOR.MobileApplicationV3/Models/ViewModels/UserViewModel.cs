/*
 * Describes the signed-in user and their rewards accounts, and builds home-screen text from
 * localized format strings. The message properties are recomputed on each read, so they follow
 * whatever current account is set; without one, the account number and points show a dash.
 */
using System.Collections.Generic;
using Renvedor.MobileApplicationV3.Resx;

namespace Renvedor.MobileApplicationV3.Models.ViewModels
{
    public class UserViewModel
    {
        public int ID { get; set; }
        public string UserID { get; set; }
        public bool IsLoggedIn { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailAddress { get; set; }
        public string DisplayName { get; set; }
        public string FullName {
            get {
                // A missing name part still leaves the space, e.g. only FirstName "Ann" yields
                // "Ann ".
                return $"{FirstName} {LastName}";
            }
        }
        public VkrAccount CurrentRewardsAccount { get; set; }
        public string CurrentRewardsAccountID {
            get {
                if (CurrentRewardsAccount != null)
                    return CurrentRewardsAccount.AccountNumber;
                return null;
            }
        }
        public List<VkrAccount> RewardsAccounts { get; set; }
        public string WelcomeMessage {
            get {
                // A null FirstName is inserted as empty text.
                return string.Format(AppResources.Home_Welcome_Base_Message, FirstName);
            }
        }
        public string AccountNumberMessage
        {
            get
            {
                return string.Format(AppResources.Home_Account_Number_Base_Message, (CurrentRewardsAccount != null ? CurrentRewardsAccountID : "-"));
            }
        }
        public string AvailablePointsMessage
        {
            get
            {
                // N0 groups thousands with no decimals in the current culture, e.g. 12345 shows as
                // "12,345" under en-US.
                return string.Format(AppResources.Home_Available_Points_Base_Message, (CurrentRewardsAccount != null ? CurrentRewardsAccount.PointsAvailable.ToString("N0") : "-"));
            }
        }
        /// <summary>
        /// Stays the bundled logo until a photo is assigned.
        /// </summary>
        public string ProfilePhoto { get; set; } = "renvedor_logo.png";
    }
}
