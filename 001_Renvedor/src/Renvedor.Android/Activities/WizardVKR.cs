/*
 * Runs the wizard step that links a VKR rewards account by login and password, or lets the user
 * skip to MainActivity. The Add button's handler hides old errors, disables itself, then does its
 * work on a new background thread. That thread checks connectivity, refreshes the content profile,
 * rejects an account number that is already stored and calls VkrMemberLogin. On success it saves
 * the account, reprocesses emergency alerts, caches a rewards card image, raises AccountAdded and
 * opens MainActivity with LoadType "HOME". Every failure path writes a message into tvErrorMessage
 * through RunOnUiThread. The Skip button and the three HTML link labels each send an analytics
 * event when clicked.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Text.Method;
using Android.Content;
using System;
using System.Threading;
using Renvedor.Mobile.Models;
using Renvedor.Mobile.AL.Rewards;
using Renvedor.Mobile.AL.Factories;
using Renvedor.RewardServices;

namespace Renvedor.AndroidApp
{
    /// <summary>
    /// NoHistory removes this activity from the back stack once the user leaves it, so Back from
    /// MainActivity does not return to the wizard.
    /// </summary>
    [Activity (Label = "", Icon = "@drawable/icon", Theme = "@style/AppTheme.Splash", NoHistory = true)]      
    class WizardVKR : Renvedor.Mobile.AL.ActivityBase
    {
        
        /// <summary>
        /// Starts with an empty delegate so raising it needs no null check. It is raised on the
        /// worker thread after the account is stored.
        /// </summary>
        public event EventHandler<EventArgs> AccountAdded = delegate {};
        
        protected override void OnCreate (Bundle bundle)
        {
            base.OnCreate (bundle);
            this.AnalyticsScreenName = "Wizard VKR";

            RequestWindowFeature (WindowFeatures.NoTitle);
            Window.SetFlags (WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);

            SetContentView (Resource.Layout.WizardVKR);
            // Keeps the soft keyboard hidden when the screen opens, until the user taps a field.
            Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
                
            ProgressBar pbProgressBar = FindViewById<ProgressBar>(Resource.Id.pbProgressBar);

            Button btnAdd = FindViewById<Button>(Resource.Id.btnAdd);
            if (btnAdd != null)
            {
                btnAdd.Click += ((sender, e) => {
                        
                        TextView tvErrorMessage = FindViewById<TextView>(Resource.Id.tvErrorMessage);
                        EditText etLogin = FindViewById<EditText>(Resource.Id.etLogin);
                        EditText etPassword = FindViewById<EditText>(Resource.Id.etPassword);
                        // Clears any earlier error and disables Add, so a second tap cannot start
                        // a parallel login while this one runs.
                        RunOnUiThread(() =>
                        {
                            tvErrorMessage.Visibility = ViewStates.Gone;
                            btnAdd.Enabled = false;
                        });
                        try
                        {
                                // Network and storage work runs on this thread. View changes are
                                // posted back with RunOnUiThread.
                                new Thread(new ThreadStart(delegate
                                {
                                    DeviceProfile deviceProfile = new DeviceProfileFactory().Construct();
                                    // With no connection the login is not attempted. Add is
                                    // re-enabled and the server-exception message is shown.
                                    if (deviceProfile.HasConnection)
                                    {
                                        try
                                        {
                                            // The service client is disposed when the using block
                                            // ends, whatever the outcome.
                                            using (Renvedor.RewardServices.RewardServices rewardServices = new Renvedor.RewardServices.RewardServices())
                                            {
                                                if (etLogin != null && etPassword != null)
                                                {
                                                    string sAccountNumber = etLogin.Text;
                                                    string sPassword = etPassword.Text;

                                                    // If either field is empty, no request is made and
                                                    // the NoLoginName message is shown. The block at the
                                                    // end then re-enables Add.
                                                    if (!string.IsNullOrEmpty(sAccountNumber) && !string.IsNullOrEmpty(sPassword))
                                                    {
                                                        try
                                                        { 
                                                            App.Current.AnalyticsTracker.Send(new Android.Gms.Analytics.HitBuilders.EventBuilder()
                                                                                   .SetCategory("Wizard")
                                                                                   .SetAction("Button Click: Login")
                                                                                   .SetLabel("Wizard VKR Screen")
                                                                                   .Build());
                                                        }
                                                        catch(Exception ex)
                                                        {
                                                            // A failed analytics send is rethrown. The catch
                                                            // around the service block then shows the
                                                            // server-exception message and no login happens.
                                                            throw;
                                                            
                                                        }
                                                        // The refreshed profile is stored before the
                                                        // duplicate check. The same cpProfile later decides,
                                                        // through IsPreferencesAvailable, whether the
                                                        // account can be saved.
                                                        ContentProfile cpProfile = new ContentProfileFactory().Construct();
                                                        App.Current.Preferences.UpdateContentProfile(cpProfile);
                                                        // check to see if account number is already available.
                                                        if (App.Current.Preferences.VkrAccountExists(sAccountNumber))
                                                        {
                                                            // A duplicate account number only shows a message.
                                                            // The progress bar stays hidden and Add is
                                                            // re-enabled by the block after the branches.
                                                            RunOnUiThread(() =>
                                                            {
                                                                tvErrorMessage.Text = GetString(Resource.String.wizardVKR_LoginAlreadyExist);
                                                                tvErrorMessage.Visibility = ViewStates.Visible;
                                                            });
                                                        }
                                                        else
                                                        {
                                                            // The progress bar appears only once a network login
                                                            // is actually about to run.
                                                            RunOnUiThread(() =>
                                                            {
                                                                if (pbProgressBar != null)
                                                                    pbProgressBar.Visibility = ViewStates.Visible;
                                                            });

                                                                // Sends the credentials together with this device's
                                                                // API key and device ID.
                                                                VkrMemberResult vmrResult = rewardServices.VkrMemberLogin(deviceProfile.ApiKey, deviceProfile.DeviceID, sAccountNumber, sPassword);
                                                                if (vmrResult != null)
                                                                {
                                                                    // An empty ErrorMessage means success. Otherwise the
                                                                    // server's text is shown to the user as it is.
                                                                    if (string.IsNullOrEmpty(vmrResult.ErrorMessage))
                                                                    {
                                                                        VkrAccount vaProfile = new VkrAccount();
                                                                        // The instance created on the line above is replaced
                                                                        // by the factory result. DateStored and the entered
                                                                        // password are then set on that result before it is
                                                                        // saved.
                                                                        vaProfile = VkrAccountFactory.Construct(vmrResult.VkrMember);
                                                                        vaProfile.DateStored = DateTime.Now;
                                                                        vaProfile.Password = sPassword;
                                                                        
                                                                        // ---unsubscribe the developer account from the dev topic---
                                                                        try {
                                                                            // The comparison ignores case, so "0test0" also
                                                                            // matches. A failure while unsubscribing is
                                                                            // swallowed and the login continues.
                                                                            if(string.Equals(sAccountNumber, "0TEST0", StringComparison.OrdinalIgnoreCase)) {
                                                                                Firebase.Messaging.FirebaseMessaging.Instance.UnsubscribeFromTopic("dev-android");
                                                                            }
                                                                        }
                                                                        catch (Exception e1) {
                                                                        }

                                                                        new ContentProfileFactory().Construct();
                                                                        // If preferences are not available, the account is
                                                                        // not saved and the server-issue message is shown
                                                                        // instead.
                                                                        if (cpProfile.IsPreferencesAvailable)
                                                                        {
                                                                            App.Current.Preferences.AddVkrAccount(vaProfile);
                                                                            NotificationBLL bllNot = new NotificationBLL(new DeviceProfileFactory(), new ContentProfileFactory());
                                                                            var lstParks = new CampgroundsBLL(new ContentProfileFactory()).GetCampgrounds();
                                                                            // Emergency alerts are reprocessed against the
                                                                            // current campground list through a notification
                                                                            // updater built on the application context.
                                                                            bllNot.ProcessEmergencyAlerts(new NotificationUpdaterFactory(this.ApplicationContext, null), lstParks);

                                                                            // Builds the card front from membership level, name,
                                                                            // card number and the current time. It generates the
                                                                            // image only if needed and caches it.
                                                                            new RewardsCardHelper(this.ApplicationContext, vaProfile.MembershipLevel, vaProfile.PrimaryInformation.FirstName, vaProfile.PrimaryInformation.LastName, vaProfile.CardNumber, DateTime.Now).
                                                                                GenerateCardFrontIfNeededAndCache(RewardsCardHelper.GetFrontImageResource(vaProfile.MembershipLevel));

                                                                            this.AccountAdded(this, new EventArgs());

                                                                            // The toast is created on this worker thread, which
                                                                            // has no looper until Prepare runs. Each click
                                                                            // starts a new thread, so Prepare runs once per
                                                                            // thread.
                                                                            Looper.Prepare();
                                                                            Toast.MakeText(this, "Account Added", ToastLength.Short).Show();

                                                                            Intent nextActivity = new Intent(this, typeof(MainActivity));
                                                                            nextActivity.PutExtra("LoadType", "HOME");
                                                                            StartActivity(nextActivity);   
                                                                        }
                                                                        else
                                                                        {
                                                                            RunOnUiThread(() =>
                                                                            {
                                                                                tvErrorMessage.Text = GetString(Resource.String.wizardVKR_ServerIssue);
                                                                                tvErrorMessage.Visibility = ViewStates.Visible;
                                                                            });
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        RunOnUiThread(() =>
                                                                        {
                                                                            tvErrorMessage.Text = vmrResult.ErrorMessage;
                                                                            tvErrorMessage.Visibility = ViewStates.Visible;
                                                                        });
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    RunOnUiThread(() =>
                                                                    {
                                                                        tvErrorMessage.Text = GetString(Resource.String.wizardVKR_ServerIssue);
                                                                        tvErrorMessage.Visibility = ViewStates.Visible;
                                                                    });
                                                                }
                                                            }
                                                    }
                                                    else
                                                    {
                                                        RunOnUiThread(() =>
                                                        {
                                                            tvErrorMessage.Text = GetString(Resource.String.wizardVKR_NoLoginName);
                                                            tvErrorMessage.Visibility = ViewStates.Visible;
                                                        });
                                                    }

                                                    // Runs after every branch of the credentials check.
                                                    // It hides the progress bar and re-enables Add only
                                                    // when the progress bar view exists.
                                                    RunOnUiThread(() =>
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
                                        catch (Exception ex)
                                        {
                                            // Catches failures from creating the service, the
                                            // rethrown analytics error and the login call. It
                                            // re-enables Add and shows the server-exception
                                            // message.
                                            RunOnUiThread(() =>
                                            {
                                                btnAdd.Enabled = true;
                                                tvErrorMessage.Text = GetString(Resource.String.wizardVKR_ServerException);
                                                tvErrorMessage.Visibility = ViewStates.Visible;
                                            });
                                        }
                                    }
                                    else
                                    {
                                        RunOnUiThread(() =>
                                        {
                                            btnAdd.Enabled = true;
                                            tvErrorMessage.Text = GetString(Resource.String.wizardVKR_ServerException);
                                            tvErrorMessage.Visibility = ViewStates.Visible;
                                        });
                                    }
                                })).Start();
                            }
                            catch (Exception ex)
                            {
                                // Covers only failures in creating or starting the thread.
                                // Exceptions raised on the worker thread are handled inside it.
                                RunOnUiThread(() =>
                                {
                                    btnAdd.Enabled = true;
                                    tvErrorMessage.Text = GetString(Resource.String.wizardVKR_ServerIssue);
                                    tvErrorMessage.Visibility = ViewStates.Visible;
                                });
                            }
                    });
                }

            Button btnSkip = FindViewById<Button>(Resource.Id.btnSkip);
            if (btnSkip != null)
            {
                // Skip leaves without adding an account. Because the analytics failure is
                // rethrown, navigation to MainActivity happens only if the event was sent.
                btnSkip.Click += ((sender, e) => {
                    try
                    { 
                        App.Current.AnalyticsTracker.Send(new Android.Gms.Analytics.HitBuilders.EventBuilder()
                                               .SetCategory("Wizard")
                                               .SetAction("Button Click: Skip")
                                               .SetLabel("Wizard VKR Screen")
                                               .Build());
                    }
                    catch(Exception ex)
                    {
                        throw;
                        
                    }
                    Intent nextActivity = new Intent(this, typeof(MainActivity));
                    nextActivity.PutExtra("LoadType", "HOME");
                    StartActivity(nextActivity);
                });
            }

            TextView tvAccountForgot = FindViewById<TextView>(Resource.Id.tvAccountForgot);
            if(tvAccountForgot != null)
            {
                // LinkMovementMethod makes links in the HTML text respond to taps. The Click
                // handler itself only records an analytics event.
                tvAccountForgot.Clickable = true;
                tvAccountForgot.MovementMethod = LinkMovementMethod.Instance;
                tvAccountForgot.TextFormatted = Android.Text.Html.FromHtml( GetString(Resource.String.tipsVKRTips));
                tvAccountForgot.Click += ((sender,e) => {
                    try
                    { 
                        App.Current.AnalyticsTracker.Send(new Android.Gms.Analytics.HitBuilders.EventBuilder()
                                               .SetCategory("Wizard")
                                               .SetAction("Button Click: Forgot Password")
                                               .SetLabel("Wizard VKR Screen")
                                               .Build());
                    }
                    catch(Exception ex)
                    {
                        throw;
                        
                    }
                });
            }

            TextView tvRegister = FindViewById<TextView>(Resource.Id.tvRegister);
            if (tvRegister != null)
            {
                tvRegister.Clickable = true;
                tvRegister.MovementMethod = LinkMovementMethod.Instance;
                tvRegister.TextFormatted = Android.Text.Html.FromHtml( GetString(Resource.String.tipsRegister));
                // Same pattern as the forgot-password label: the HTML resource supplies the link,
                // and the click only logs analytics.
                tvRegister.Click += ((sender,e) => {
                    try
                    { 
                        App.Current.AnalyticsTracker.Send(new Android.Gms.Analytics.HitBuilders.EventBuilder()
                                               .SetCategory("Wizard")
                                               .SetAction("Button Click: Register Account")
                                               .SetLabel("Wizard VKR Screen")
                                               .Build());
                    }
                    catch(Exception ex)
                    {
                        throw;
                        
                    }
                });
            }

            TextView tvBuy = FindViewById<TextView>(Resource.Id.tvBuy);
            if (tvAccountForgot != null)
            {
                tvBuy.Clickable = true;
                tvBuy.MovementMethod = LinkMovementMethod.Instance;
                tvBuy.TextFormatted = Android.Text.Html.FromHtml( GetString(Resource.String.tipsPurchase));
                // Purchase label click, recorded under its own analytics action like the other
                // labels.
                tvBuy.Click += ((sender,e) => {
                    try
                    { 
                        App.Current.AnalyticsTracker.Send(new Android.Gms.Analytics.HitBuilders.EventBuilder()
                                               .SetCategory("Wizard")
                                               .SetAction("Button Click: Purchase Membership")
                                               .SetLabel("Wizard VKR Screen")
                                               .Build());
                    }
                    catch(Exception ex)
                    {
                        throw;
                        
                    }
                });
            }
        }
        
        /// <summary>
        /// Nothing happens here when initialization completes. This screen moves on only through
        /// its Add and Skip buttons.
        /// </summary>
        protected override void FinishedInitializing()
        {
        }
    }
}
