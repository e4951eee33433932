/*
 * Shows one rewards account's summary: card number, point totals, address, expiration date and
 * contact details, plus buttons to the other rewards screens. OnCreate settles the account ID and
 * calls InitializeData, which finds the account in stored preferences. OnCreateView then fills
 * fragment_rewards_summary from that account, or shows EmptyTextView when none was found. The ID
 * is resolved in a fixed order: constructor value, saved "RewardsID", App.Current.VkrAccountID,
 * then the first stored account. FormatUSPhone formats the phone line by the length of the number.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

using Renvedor.Mobile.AL;
using Renvedor.Mobile.AL.Factories;
using Renvedor.Mobile.Models;
using Android.Util;
using System.Text;
using System.Text.RegularExpressions;
using Renvedor.Mobile.Helpers;

namespace Renvedor.AndroidApp
{
    /// <summary>
    /// Renvedor rewards summary fragment.
    /// </summary>
    public class RewardsSummaryFragment : Renvedor.Mobile.AL.FragmentBase
    {
        /// <summary>
        /// Selected account ID; also used by the button handlers to open sibling screens for the
        /// same account.
        /// </summary>
        private int? _iRewardsID;
        private VkrAccount _oAccount;

        /// <summary>
        /// Initializes a new instance of the RewardsSummaryFragment class.
        /// </summary>
        public RewardsSummaryFragment()
        {
        }

        /// <summary>
        /// Initializes a new instance of the RewardsSummaryFragment class.
        /// </summary>
        /// <param name="iRewardsID">Rewards ID.</param>
        public RewardsSummaryFragment(Int32 iRewardsID)
        {
            this._iRewardsID = iRewardsID;
        }

        /// <summary>
        /// Fills a null ID from the app's current account, or failing that from the first stored
        /// account. Then, when preferences are available, it looks up the account. _oAccount stays
        /// null when the lookup finds nothing.
        /// </summary>
        private void InitializeData()
        {
            // Get content profile configuration
            ContentProfileFactory oContentProfileFactory = new ContentProfileFactory();
            ContentProfile oContentProfile = oContentProfileFactory.Construct();
            // Preferences get the new profile before any account is read from them.
            App.Current.Preferences.UpdateContentProfile(oContentProfile);

            if (_iRewardsID == null)
            {
                if (App.Current.VkrAccountID != null)
                    _iRewardsID = App.Current.VkrAccountID.Value;
            }

            // No selection??
            if (_iRewardsID == null && oContentProfile.IsPreferencesAvailable == true)
            {
                // Lets get the first account and show that
                List<VkrAccount> lAccounts = App.Current.Preferences.GetVkrAccounts();
                if (lAccounts != null && lAccounts.Count > 0)
                {
                    _iRewardsID = lAccounts[0].ID;
                }
            }
            
            // If the VKR ID is valid, get the rewards VKR account.
            if (_iRewardsID != null && oContentProfile.IsPreferencesAvailable == true)
            {
                List<VkrAccount> lAccounts = App.Current.Preferences.GetVkrAccounts();

                if (lAccounts != null && lAccounts.Count > 0)
                {
                    // Find returns null when no stored account has this ID, which later selects
                    // the empty layout.
                    _oAccount = lAccounts.Find(a => (a.ID == _iRewardsID));
                }
            }
        }

        public override void OnSaveInstanceState(Bundle bOutState)
        {
            // Only a set ID is saved, so the key is absent while no account is chosen.
            if (this._iRewardsID != null)
                bOutState.PutInt("RewardsID", (int)_iRewardsID);

            base.OnSaveInstanceState(bOutState);
        }

        public override void OnViewStateRestored(Bundle bSavedInstanceState)
        {
            base.OnViewStateRestored(bSavedInstanceState);

            if (bSavedInstanceState != null)
            {
                // Reloads the account from the saved ID.
                _iRewardsID = bSavedInstanceState.GetInt("RewardsID");
                InitializeData();
            }
        }

        public override void OnCreate(Bundle bSavedInstanceState)
        {
            base.OnCreate(bSavedInstanceState);

            // An ID given to the constructor is not replaced by the saved one.
            if (bSavedInstanceState != null && _iRewardsID == null)
            {
                _iRewardsID = bSavedInstanceState.GetInt("RewardsID");
            }

            // Must run before OnCreateView, which reads _oAccount.
            InitializeData();
        }

        public override void OnResume()
        {
            base.OnResume();

            Activity.SetTitle(Resource.String.SummaryTitle);
        }

        public override View OnCreateView(LayoutInflater liInflater, ViewGroup vgContainer, Bundle bSavedInstanceState)
        {
            View vReturnLayout = null;
            this.AnalyticsScreenName = "VKR Summary Screen";

            View oDualPaneView = (View)this.Activity.FindViewById(Resource.Id.DualPaneLayout);
            // Dual-pane mode is on only when the activity has a visible DualPaneLayout; it hides
            // the back-to-rewards button.
            this.IsDualPane = oDualPaneView != null && oDualPaneView.Visibility == ViewStates.Visible;

            // If the selected rewards account is valid.
            if (_oAccount != null)
            {
                vReturnLayout = liInflater.Inflate(Resource.Layout.fragment_rewards_summary, vgContainer, false);

                // Account information.
                TextView tvAccount = vReturnLayout.FindViewById<TextView>(Resource.Id.txtRewardsAccountNumber);
                if (tvAccount != null)
                {
                    // Appends to the label text that the layout already holds, for example
                    // "Account" becomes "Account - " followed by the card number.
                    tvAccount.Text = tvAccount.Text + " - " + _oAccount.CardNumber;
                }

                TextView tvTotalAccount = vReturnLayout.FindViewById<TextView>(Resource.Id.txtTotalPoints);
                if (tvTotalAccount != null)
                {
                    // The "0,0" format adds group separators, for example 12345 becomes "12,345"
                    // with the current culture's separator, but it would render zero as "00", so
                    // zero is written as "0" directly. The three totals below follow the same
                    // rule.
                    if (_oAccount.PointsCurrent != 0)
                        tvTotalAccount.Text = _oAccount.PointsCurrent.ToString("0,0");
                    else
                        tvTotalAccount.Text = "0";
                }

                TextView tvPointsEarned = vReturnLayout.FindViewById<TextView>(Resource.Id.txtPointsEarned);
                if (tvPointsEarned != null)
                {
                    if (_oAccount.PointsEarned != 0)
                        tvPointsEarned.Text = _oAccount.PointsEarned.ToString("0,0");
                    else
                        tvPointsEarned.Text = "0";
                }

                TextView tvPointsUsed = vReturnLayout.FindViewById<TextView>(Resource.Id.txtPointsUsed);
                if (tvPointsUsed != null)
                {
                    if (_oAccount.PointsUsed != 0)
                        tvPointsUsed.Text = _oAccount.PointsUsed.ToString("0,0");
                    else
                        tvPointsUsed.Text = "0";
                }

                TextView tvPointsAvailable = vReturnLayout.FindViewById<TextView>(Resource.Id.txtPointsAvailable);
                if (tvPointsAvailable != null)
                {
                    if (_oAccount.PointsAvailable != 0)
                        tvPointsAvailable.Text = _oAccount.PointsAvailable.ToString("0,0");
                    else
                        tvPointsAvailable.Text = "0";
                }

                TextView tvAddress = vReturnLayout.FindViewById<TextView>(Resource.Id.txtAddress);
                if (tvAddress != null)
                {
                    StringBuilder oSBAddr = new StringBuilder();
                    oSBAddr.Append(_oAccount.PrimaryInformation.FirstName + " " + _oAccount.PrimaryInformation.LastName + "\n");
                    oSBAddr.Append(_oAccount.PrimaryInformation.AddressLine1 + "\n");

                    if (String.IsNullOrEmpty(_oAccount.PrimaryInformation.AddressLine2) == false)
                        oSBAddr.Append(_oAccount.PrimaryInformation.AddressLine2 + "\n");

                    if (String.IsNullOrEmpty(_oAccount.PrimaryInformation.AddressLine3) == false)
                        oSBAddr.Append(_oAccount.PrimaryInformation.AddressLine3 + "\n");

                    oSBAddr.Append(_oAccount.PrimaryInformation.City + ", " + _oAccount.PrimaryInformation.StateProvinceCode + " " + _oAccount.PrimaryInformation.PostalCode + "\n");
                    oSBAddr.Append(_oAccount.PrimaryInformation.Country);

                    tvAddress.Text = oSBAddr.ToString();
                }

                TextView tvExp = vReturnLayout.FindViewById<TextView>(Resource.Id.txtExpirationDate);
                if (tvExp != null)
                {
                    // The short date pattern comes from the current culture.
                    tvExp.Text = _oAccount.ExpirationDate.ToShortDateString();
                }

                TextView tvPhone = vReturnLayout.FindViewById<TextView>(Resource.Id.txtPhoneEmail);
                if (tvPhone != null)
                {
                    StringBuilder oSBPhone = new StringBuilder();
                    // The phone number goes through FormatUSPhone, and the email address goes on
                    // the next line.
                    oSBPhone.Append(FormatUSPhone(_oAccount.PrimaryInformation.PhoneNumber) + "\n");
                    oSBPhone.Append(_oAccount.PrimaryInformation.EmailAddress);

                    tvPhone.Text = oSBPhone.ToString();
                }

                Button btnHomeFragment = vReturnLayout.FindViewById<Button>(Resource.Id.btnBackToRewards);
                if (btnHomeFragment != null)
                {
                    // In dual pane the back button is hidden and left without a handler.
                    if (this.IsDualPane == true)
                        btnHomeFragment.Visibility = ViewStates.Gone;
                    else
                    {
                        btnHomeFragment.Visibility = ViewStates.Visible;
                        btnHomeFragment.Click +=
                            (object oSender, EventArgs oEventArgs) =>
                            {
                                LoadFragment(new RewardsAccountFragment());
                            };
                    }
                }

                Button btnSummary = vReturnLayout.FindViewById<Button>(Resource.Id.btnSummary);
                if (btnSummary != null)
                {
                    btnSummary.Click +=
                        (object oSender, EventArgs oEventArgs) =>
                        {
                            // The cast always succeeds here, because this branch runs only when
                            // _oAccount was found, and that requires _iRewardsID to be set.
                            LoadFragment(new RewardsSummaryFragment((int)_iRewardsID));
                        };
                }

                Button btnHistory = vReturnLayout.FindViewById<Button>(Resource.Id.btnHistory);
                if (btnHistory != null)
                {
                    btnHistory.Click +=
                        (object oSender, EventArgs oEventArgs) =>
                        {
                            LoadFragment(new RewardsHistoryFragment((int)_iRewardsID));
                        };
                }

                Button btnCard = vReturnLayout.FindViewById<Button>(Resource.Id.btnViewCard);
                if (btnCard != null)
                {
                    btnCard.Click +=
                        (object oSender, EventArgs oEventArgs) =>
                        {
                            LoadFragment(new RewardsCardFragment((int)_iRewardsID));
                        };
                }

                // Marks Summary as the current screen and disables it so that a tap does not
                // reload this fragment.
                if(btnSummary != null)
                {
                    btnSummary.Enabled = false;
                    btnSummary.Selected = true;
                }
            }
            else
            {
                // No account was resolved, so a plain empty layout is shown and no buttons are
                // wired.
                vReturnLayout = liInflater.Inflate(Resource.Layout.EmptyTextView, vgContainer, false);
            }
            return vReturnLayout;
        }

        /// <summary>
        /// Formats a US phone number.
        /// </summary>
        /// <param name="sPhoneNumber">Phone number.</param>
        /// <returns>String.  The phone number as formatted.</returns>
        public static String FormatUSPhone(String sPhoneNumber)
        {
            String sReturnString = String.Empty;

            if (String.IsNullOrEmpty(sPhoneNumber) == false)
            {
                if (sPhoneNumber.Length == 10)
                {
                    sPhoneNumber = sPhoneNumber.Replace("(", "").Replace(")", "").Replace("-", "");
                    sReturnString = Regex.Replace(sPhoneNumber, @"(\d{3})(\d{3})(\d{4})", "($1) $2-$3");
                }
                else
                {
                    if (sPhoneNumber.Length == 11)
                    {
                        sPhoneNumber = sPhoneNumber.Replace("(", "").Replace(")", "").Replace("-", "");
                        sReturnString = Regex.Replace(sPhoneNumber, @"(\d{1})(\d{3})(\d{3})(\d{4})", "$1 ($2) $3-$4");
                    }
                    else
                    {
                        if (sPhoneNumber.Length == 12)
                        {
                            sPhoneNumber = sPhoneNumber.Replace("(", "").Replace(")", "").Replace("-", "");
                            sReturnString = Regex.Replace(sPhoneNumber, @"(\d{3})(\d{3})(\d{4})(\d{2})", "($1) $2-$3 x$4");
                        }
                        else
                            sReturnString = sPhoneNumber;
                    }
                }
            }
            return sReturnString;
        }
    }
}
