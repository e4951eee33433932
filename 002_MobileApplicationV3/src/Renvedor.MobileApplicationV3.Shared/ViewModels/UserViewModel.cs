/*
 * Holds the signed-in user's identity and current rewards account, and derives display strings
 * from them. The account setter raises change notifications for the account and its ID. The label
 * properties are computed on each read from the name fields and the account.
 */
using System.Collections.Generic;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Models.Objects.Reservations;
using Renvedor.MobileApplicationV3.Resx;
using Renvedor.MobileApplicationV3.Views.Rewards;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.ViewModels
{
    public class UserViewModel : BaseViewModel
    {
        private VkrAccount _currentRewardsAccount;

        public int ID { get; set; }
        public string UserID { get; set; }
        public bool IsLoggedIn { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailAddress { get; set; }
        public string DisplayName { get; set; }

        /// <summary>
        /// String concatenation treats a null name as empty, so missing names still leave the
        /// separating space.
        /// </summary>
        public string FullName => this.FirstName + " " + this.LastName;

        public VkrAccount CurrentRewardsAccount
        {
            get => this._currentRewardsAccount;
            set
            {
                // A null account is ignored, so once set the property cannot be cleared back to
                // null. An account with the same AccountNumber is not stored again.
                if (value != null)
                {
                    if (this._currentRewardsAccount?.AccountNumber != value.AccountNumber)
                    {
                        this._currentRewardsAccount = value;
                        OnPropertyChanged(nameof(CurrentRewardsAccount));
                        OnPropertyChanged(nameof(CurrentRewardsAccountID));
                    }
                }
            }
        }

        public string CurrentRewardsAccountID
        {
            get
            {
                // A null account or a null, empty or whitespace-only account number gives an empty
                // string.
                if (!string.IsNullOrWhiteSpace(this.CurrentRewardsAccount?.AccountNumber))
                {
                    return this.CurrentRewardsAccount?.AccountNumber;
                }
                return string.Empty;
            }
        }

        public List<VkrAccount> RewardsAccounts { get; set; }

        #region Labels
        public string ProfilePhoto { get; set; } = "renvedor_logo.png";
        public string WelcomeMessage => string.Format(AppResources.Home_Welcome_Base_Message, this.FirstName);
        public string AccountNumberMessage => string.Format(AppResources.Home_Account_Number_Base_Message, this.CurrentRewardsAccount != null ? this.CurrentRewardsAccountID : "-");
        /// <summary>
        /// N0 adds group separators and drops decimals, so 12345 becomes 12,345 under an en-US
        /// culture. Without an account the placeholder "-" is used.
        /// </summary>
        public string AvailablePointsMessage => string.Format(AppResources.Home_Available_Points_Base_Message, this.CurrentRewardsAccount != null ? this.CurrentRewardsAccount.PointsAvailable.ToString("N0") : "-");

        #endregion Labels
    }
}
