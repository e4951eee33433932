/*
 * A dialog that takes a new password for a rewards account already stored in preferences. It logs
 * the account in through RewardServices on a background thread. On success it stores the refreshed
 * account, redraws the card front image and raises AccountAdded. The account name, account ID,
 * edit flag and login error come from Arguments on first creation or from saved state after
 * recreation. OnSaveInstanceState writes them back under the same keys. OnCreateView reads them to
 * pick the header text and wires the Cancel and Add buttons, and every view change made from the
 * worker thread is posted back through Activity.RunOnUiThread.
 */
using System;
using System.Threading;

using Android.Util;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Text;
using Android.Text.Method;
using Android.Gms.Analytics;
using Renvedor.Mobile.AL.Campground;
using Renvedor.Mobile.AL.Factories;
using Java.Text;
using Renvedor.AndroidApp;
using Renvedor.Mobile.AL.Helpers;
using Renvedor.Mobile.Models;
using Android.Support.V4.App;
using Renvedor.RewardServices;
using Renvedor.Mobile.AL.Rewards;

namespace Renvedor.Mobile.AL.Rewards
{
    public class RewardsAccountPasswordUpdateDialog : RenvedorDialog
    {
        /// <summary>
        /// Starting with an empty delegate lets the event be invoked with no subscribers without a
        /// null check. It is raised from the worker thread, so handlers run off the UI thread.
        /// </summary>
        public event EventHandler<EventArgs> AccountAdded = delegate { };

        /// <summary>
        /// The stored account name shown in the dialog, and the user name sent to the login call.
        /// </summary>
        private string sUpdateAccount;
        /// <summary>
        /// ID of the stored account, copied onto the rebuilt account after a successful login.
        /// </summary>
        private int iAccountID;
        /// <summary>
        /// When true the header shows the update-account text, whatever the login error is.
        /// </summary>
        private bool bUserEdit;
        private string sLoginError;

        /// <summary>
        /// Uses the same four keys that OnCreate reads, so a recreated fragment restores exactly
        /// these values.
        /// </summary>
        public override void OnSaveInstanceState(Bundle bOutState)
        {
            bOutState.PutString("VKR_ACCOUNT", sUpdateAccount);
            bOutState.PutInt("VKR_ACCOUNT_ID", iAccountID);
            bOutState.PutBoolean("USER_EDIT", bUserEdit);
            bOutState.PutString("VKR_ACCOUNT_LOGIN_ERROR", sLoginError);
            base.OnSaveInstanceState(bOutState);
        }

        public override void OnCreate(Bundle bSavedInstanceState)
        {
            base.OnCreate(bSavedInstanceState);
            // Saved state takes precedence over Arguments. Arguments are only read on first
            // creation.
            if (bSavedInstanceState != null)
            {
                // Because RetainInstance keeps this object alive across recreation, its fields may
                // already hold values. The bundle is only read when the account name is still
                // empty.
                if (string.IsNullOrEmpty(sUpdateAccount))
                {
                    sUpdateAccount = bSavedInstanceState.GetString("VKR_ACCOUNT");
                    iAccountID = bSavedInstanceState.GetInt("VKR_ACCOUNT_ID");
                    bUserEdit = bSavedInstanceState.GetBoolean("USER_EDIT");
                    sLoginError = bSavedInstanceState.GetString("VKR_ACCOUNT_LOGIN_ERROR");
                }
            }
            else if (Arguments != null)
            {
                sUpdateAccount = Arguments.GetString("VKR_ACCOUNT");
                iAccountID = Arguments.GetInt("VKR_ACCOUNT_ID");
                bUserEdit = Arguments.GetBoolean("USER_EDIT");
                sLoginError = Arguments.GetString("VKR_ACCOUNT_LOGIN_ERROR");
            }
            // Keeps this fragment instance, and so its fields, across activity recreation such as
            // rotation.
            RetainInstance = true;
        }

        public override void OnDestroyView()
        {
            // When the view is torn down for a retained fragment, clearing the dismiss message
            // stops the dialog from sending it. That keeps the fragment from being dismissed
            // during a configuration change.
            if ((Dialog != null) && RetainInstance)
                Dialog.SetDismissMessage(null);
            base.OnDestroyView();
        }

        public override void OnStart()
        {
            if (Dialog != null)
            {
                // The title is set here because the Dialog object exists by OnStart.
                Dialog.SetTitle(Resource.String.title_VKR_login);
            }
            base.OnStart();
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public override Dialog OnCreateDialog(Bundle bSavedInstanceState)
        {
            return base.OnCreateDialog(bSavedInstanceState);
        }

        public override View OnCreateView(LayoutInflater iInflater, ViewGroup vgContainer, Bundle bSavedInstanceState)
        {
            // All views looked up below by ID come from the AccountLogin layout.
            View vView = iInflater.Inflate(Resource.Layout.AccountLogin, vgContainer, true);

            AnalyticsScreenName = "VKR Update Password Screen";

            TextView tvHeader1 = vView.FindViewById<TextView>(Resource.Id.AccountLogin_Header1);
            // Edit mode wins over any login error. Otherwise the error is upper-cased and compared
            // against two fixed strings. A matching "INVALID RENVEDOR PASSWORD" and any other
            // value both leave the layout's default header.
            if (bUserEdit)
            {
                tvHeader1.Text = GetString(Resource.String.AccountLogin_Header1_UpdateAccount);
            }
            else if (sLoginError.ToUpper() == "NO RENVEDOR ACCOUNT")
            {
                tvHeader1.Text = GetString(Resource.String.AccountLogin_Header1_NoAccount);
            }
            else if (sLoginError.ToUpper() == "INVALID RENVEDOR PASSWORD")
            {
            }

            TextView tvPageAccount = vView.FindViewById<TextView>(Resource.Id.AccountLogin_tvAccount);
            // The account name is displayed, not edited. Only the password comes from user input.
            tvPageAccount.Text = sUpdateAccount;

            Button btnCancel = vView.FindViewById<Button>(Resource.Id.AccountLogin_btnCancel);
            // Cancel only dismisses. No event is raised and nothing is stored.
            btnCancel.Click += (sender, e) =>
            {
                if (Dialog != null)
                {
                    Dialog.Dismiss();
                }
            };

            TextView tvForgotPassword = (TextView)vView.FindViewById(Resource.Id.AccountLogin_tvForgotPassword);
            // The link views are optional in the layout, so each block runs only if the view is
            // found. Its analytics event is sent while the view is being built.
            if (tvForgotPassword != null)
            {
                try
                {
                    App.Current.AnalyticsTracker.Send(new HitBuilders.EventBuilder().SetCategory("Value Kard Rewards")
                        .SetAction("Button Click: Forgot Password")
                        .SetLabel("Rewards Update Screen").Build());
                }
                catch (Exception)
                {
                    throw;
                }
                tvForgotPassword.Clickable = true;
                // LinkMovementMethod makes the anchors in the HTML from the string resource
                // tappable.
                tvForgotPassword.MovementMethod = LinkMovementMethod.Instance;
                tvForgotPassword.TextFormatted = Html.FromHtml(GetString(Resource.String.url_vkrforgotpassword));
            }

            TextView tvRegisterAccount = (TextView)vView.FindViewById(Resource.Id.AccountLogin_tvRegisterAccount);
            if (tvRegisterAccount != null)
            {
                try
                {
                    App.Current.AnalyticsTracker.Send(new HitBuilders.EventBuilder().SetCategory("Value Kard Rewards")
                        .SetAction("Button Click: Register Account")
                        .SetLabel("Rewards Update Screen").Build());
                }
                catch (Exception)
                {
                    throw;
                }
                tvRegisterAccount.Clickable = true;
                tvRegisterAccount.MovementMethod = LinkMovementMethod.Instance;
                tvRegisterAccount.TextFormatted = Html.FromHtml(GetString(Resource.String.url_vkrtenantregistration));
            }

            // May be null. Every use below checks it first.
            ProgressBar pbProgressBar = (ProgressBar)vView.FindViewById(Resource.Id.AccountLogin_PgBar);
            
            Button btnAdd = vView.FindViewById<Button>(Resource.Id.AccountLogin_btnAdd);
            // Add runs the login on a new thread so the blocking service call stays off the UI
            // thread. The button is disabled first to stop a second submit while one is in flight.
            btnAdd.Click += (sender, e) =>
            {
                // Looked up on each click, and captured by the worker's UI callbacks.
                TextView tvErrorMessage = vView.FindViewById<TextView>(Resource.Id.AccountLogin_tvErrorMessage);
                EditText etPassword = vView.FindViewById<EditText>(Resource.Id.AccountLogin_etPassword);

                // Activity is null once the fragment is detached. Every UI update in this handler
                // is skipped in that case rather than posted.
                if (Activity != null)
                {
                    Activity.RunOnUiThread(() =>
                    {
                        tvErrorMessage.Visibility = ViewStates.Gone;

                        btnAdd.Enabled = false;
                    });
                }
                
                try
                {
                    new Thread(new ThreadStart(() =>
                    {
                        // Supplies the connection state plus the ApiKey and DeviceID that the
                        // login call needs.
                        DeviceProfile oDeviceProfile = new DeviceProfileFactory().Construct();
                        // With no connection the service is never created, and the no-connection
                        // message is shown instead.
                        if (oDeviceProfile.HasConnection)
                        {
                            try
                            {
                                // The using block disposes the service after the login, including
                                // on exceptions.
                                using (Renvedor.RewardServices.RewardServices oRewardServices = new Renvedor.RewardServices.RewardServices())
                                {
                                    if (sUpdateAccount != null && etPassword != null)
                                    {
                                        string sUserName = sUpdateAccount;
                                        string sPassword = etPassword.Text;

                                        // An empty user name or password skips the login and shows
                                        // the missed-fields message.
                                        if (!string.IsNullOrEmpty(sUserName) && !string.IsNullOrEmpty(sPassword))
                                        {
                                            //check what preferences are available
                                            ContentProfile oContentProfile = new ContentProfileFactory().Construct();
                                            // Refreshes the stored content profile before the
                                            // account check. The same profile object later decides
                                            // whether the account can be saved.
                                            App.Current.Preferences.UpdateContentProfile(oContentProfile);

                                            // Only an account already present in preferences can
                                            // be updated here. Otherwise the no-account message is
                                            // shown and the login call is not made.
                                            if (!App.Current.Preferences.VkrAccountExists(sUserName))
                                            {
                                                if (Activity != null)
                                                {
                                                    Activity.RunOnUiThread(() =>
                                                    {
                                                        tvErrorMessage.Text = GetString(Resource.String.AccountLogin_ErrorMessage_NoAccount);
                                                        tvErrorMessage.Visibility = ViewStates.Visible;
                                                    });
                                                }
                                            }
                                            else
                                            {
                                                //show progress bar
                                                if (Activity != null)
                                                {
                                                    Activity.RunOnUiThread(() =>
                                                    {
                                                        if (pbProgressBar != null)
                                                        {
                                                            pbProgressBar.Visibility = ViewStates.Visible;
                                                        }
                                                    });
                                                }

                                                // Blocks this worker thread until the service
                                                // answers. A null result is shown as the generic
                                                // error.
                                                VkrMemberResult vmrResult = oRewardServices.VkrMemberLogin(oDeviceProfile.ApiKey, oDeviceProfile.DeviceID, sUserName, sPassword);
                                                if (vmrResult != null)
                                                {
                                                    // An empty ErrorMessage means success. A non-empty
                                                    // one is shown to the user verbatim.
                                                    if (string.IsNullOrEmpty(vmrResult.ErrorMessage) == true)
                                                    {
                                                        VkrAccount vaVkrAccount = new VkrAccount();
                                                        vaVkrAccount = VkrAccountFactory.Construct(vmrResult.VkrMember);
                                                        vaVkrAccount.ID = iAccountID; //preserve their id
                                                        vaVkrAccount.DateStored = DateTime.Now;
                                                        // Stores the password that the login call just
                                                        // accepted, together with the current time.
                                                        vaVkrAccount.Password = sPassword;

                                                        ContentProfile oContentProfile2 = new ContentProfileFactory().Construct();

                                                        // Checks the profile built before the login, not the
                                                        // one built just above.
                                                        if (oContentProfile.IsPreferencesAvailable)
                                                        {
                                                            //store login
                                                            App.Current.Preferences.UpdateVkrAccount(vaVkrAccount);

                                                            // Passing DateTime.Now as the last-updated time
                                                            // forces a redraw. An existing image written at
                                                            // 12:00:00 gives 11:59:50 after the 10-second shift,
                                                            // which is earlier than a 12:05:00 "now". So the new
                                                            // name and level are always drawn.
                                                            RewardsCardHelper oRewardsCardHelper = new RewardsCardHelper(Activity.ApplicationContext,
                                                                                                                    vaVkrAccount.MembershipLevel,
                                                                                                                    vaVkrAccount.PrimaryInformation.FirstName,
                                                                                                                    vaVkrAccount.PrimaryInformation.LastName,
                                                                                                                    vaVkrAccount.CardNumber, DateTime.Now);

                                                            oRewardsCardHelper.GenerateCardFrontIfNeededAndCache(RewardsCardHelper.GetFrontImageResource(vaVkrAccount.MembershipLevel));

                                                            // Raised before the dialog is dismissed, so
                                                            // subscribers see the stored account while the
                                                            // dialog is still open.
                                                            AccountAdded(this, new EventArgs());

                                                            if (Dialog != null)
                                                            {
                                                                Dialog.Dismiss();
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // If preferences are unavailable the login succeeded
                                                            // but nothing is stored, and the generic error is
                                                            // shown.
                                                            if (Activity != null)
                                                            {
                                                                //preferences not available for this site
                                                                Activity.RunOnUiThread(() =>
                                                                {
                                                                    tvErrorMessage.Text = GetString(Resource.String.AccountLogin_ErrorMessage_Generic);
                                                                    tvErrorMessage.Visibility = ViewStates.Visible;
                                                                });
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (Activity != null)
                                                        {
                                                            //show the error message returned by the login call
                                                            Activity.RunOnUiThread(() =>
                                                            {
                                                                // Text from the service is shown as-is, with no
                                                                // mapping to a string resource.
                                                                tvErrorMessage.Text = vmrResult.ErrorMessage;
                                                                tvErrorMessage.Visibility = ViewStates.Visible;
                                                            });
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (Activity != null)
                                                    {
                                                        Activity.RunOnUiThread(() =>
                                                        {
                                                            tvErrorMessage.Text = GetString(Resource.String.AccountLogin_ErrorMessage_Generic);
                                                            tvErrorMessage.Visibility = ViewStates.Visible;
                                                        });
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (Activity != null)
                                            {
                                                //missed required fields
                                                Activity.RunOnUiThread(() =>
                                                {
                                                    tvErrorMessage.Text = GetString(Resource.String.AccountLogin_ErrorMessage_MissedFields);
                                                    tvErrorMessage.Visibility = ViewStates.Visible;
                                                });
                                            }
                                        }

                                        //hide progress bar
                                        if (Activity != null)
                                        {
                                            // This path only re-enables the button when the
                                            // progress bar exists. The finally block below
                                            // re-enables it and hides the bar on every path
                                            // through the try.
                                            Activity.RunOnUiThread(() =>
                                            {
                                                if (pbProgressBar != null)
                                                {
                                                    btnAdd.Enabled = true;
                                                    pbProgressBar.Visibility = ViewStates.Gone;
                                                }
                                            });
                                        }
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                // Any exception from the service, preferences or image code is
                                // reduced to the generic error message.
                                if (Activity != null)
                                {
                                    Activity.RunOnUiThread(() =>
                                    {
                                        tvErrorMessage.Text = GetString(Resource.String.AccountLogin_ErrorMessage_Generic);
                                        tvErrorMessage.Visibility = ViewStates.Visible;
                                    });
                                }
                            }
                            finally
                            {
                                if (Activity != null)
                                {
                                    Activity.RunOnUiThread(() =>
                                    {
                                        btnAdd.Enabled = true;
                                        if (pbProgressBar != null)
                                        {
                                            pbProgressBar.Visibility = ViewStates.Gone;
                                        }
                                    });
                                }
                            }
                        }
                        else
                        {
                            //no connection
                            if (Activity != null)
                            {
                                // The finally above does not cover this branch, so the button is
                                // re-enabled here.
                                Activity.RunOnUiThread(() =>
                                {
                                    btnAdd.Enabled = true;
                                    tvErrorMessage.Text = GetString(Resource.String.AccountLogin_ErrorMessage_NoConnection);
                                    tvErrorMessage.Visibility = ViewStates.Visible;
                                });
                            }
                        }

                    })).Start();
                }
                catch (Exception)
                {
                    // Only catches failures in creating or starting the thread. Exceptions inside
                    // the thread are handled by its own try.
                    if (Activity != null)
                    {
                        Activity.RunOnUiThread(() =>
                        {
                            btnAdd.Enabled = true;
                            tvErrorMessage.Text = GetString(Resource.String.AccountLogin_ErrorMessage_Generic);
                            tvErrorMessage.Visibility = ViewStates.Visible;
                        });
                    }
                }
            };

            return vView;
        }
    }
}
