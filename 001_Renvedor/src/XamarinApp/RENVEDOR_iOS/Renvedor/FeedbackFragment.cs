/*
 * Collects user feedback and sends it, with device and account details, through FeedbackBLL.
 * OnCreateView refreshes the content profile, pre-fills name and email from the first saved VKR
 * account, and turns the customer-care text into tappable links. The submit handler checks
 * connectivity, validates the email, sends the message over a ModernHttpClient-backed HttpClient
 * and shows a success dialog that returns to MainActivity. The private string fields are
 * overwritten on each submit and shared between the click handler and the dialog callback.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Net.Http;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Renvedor.Mobile.Models;
using Renvedor.Mobile.AL;
using Renvedor.Mobile.AL.Factories;

namespace Renvedor.AndroidApp
{
    public class FeedbackFragment : FragmentBase
    {
        private string sFeedback;
        private string sEmailAddress;
        private string sName;
        private string sVkrAccounts;
        /// <summary>
        /// Profile built in OnCreateView; its Revision is sent with each feedback message.
        /// </summary>
        private ContentProfile _cpfProfile;

        public override void OnResume()
        {
            base.OnResume();

            Activity.SetTitle(Resource.String.feedback_heading);
        }

        public override Android.Views.View OnCreateView(LayoutInflater liInflater, ViewGroup vgContainer, Bundle bSavedInstanceState)
        {
            _cpfProfile = new ContentProfileFactory().Construct();
            // The preferences copy of the content profile is refreshed every time this view is
            // created.
            App.Current.Preferences.UpdateContentProfile(_cpfProfile);

            View vView = liInflater.Inflate(Resource.Layout.feedback, vgContainer, false);
            Button btnSubmitFeedback = vView.FindViewById<Button>(Resource.Id.btn_submit_feedback);
            EditText etName = vView.FindViewById<EditText>(Resource.Id.et_feedback_name);
            EditText etEmail = vView.FindViewById<EditText>(Resource.Id.et_feedback_email_address);
            TextView tvCallCustomerCare = vView.FindViewById<TextView>(Resource.Id.tv_feedback_call_customer_care);
            List<VkrAccount> lAccounts = App.Current.Preferences.GetVkrAccounts();

            AnalyticsScreenName = "Feedback Screen";

            // Only the first account pre-fills the form, and only when its PrimaryInformation
            // exists. The name becomes "First Last" joined by one space.
            if (lAccounts != null && lAccounts.Count > 0 && lAccounts[0].PrimaryInformation != null)
            {
                if (etName != null) { etName.Text = lAccounts[0].PrimaryInformation.FirstName + " " + lAccounts[0].PrimaryInformation.LastName; }
                if (etEmail != null) { etEmail.Text = lAccounts[0].PrimaryInformation.EmailAddress; }
            }

            if(tvCallCustomerCare != null)
            {
                tvCallCustomerCare.Clickable = true;
                // LinkMovementMethod makes links in the HTML string respond to taps; without it
                // the formatted text would show but not act on them.
                tvCallCustomerCare.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
                tvCallCustomerCare.TextFormatted = Html.FromHtml(GetString(Resource.String.global_call_customer_care));
            }

            if (btnSubmitFeedback != null)
            {
                btnSubmitFeedback.Click += async (object a, EventArgs c) =>
                {
                    DeviceProfile dpNetworkProfile = new DeviceProfileFactory().Construct();
                    // When offline, the button is never disabled, so the user can tap again once a
                    // connection returns.
                    if (dpNetworkProfile.HasConnection)
                    {
                        // Clickable is turned off for the send, and back on for validation errors
                        // and non-success statuses; on success it stays off.
                        btnSubmitFeedback.Clickable = false;
                        TextView tvError = vView.FindViewById<TextView>(Resource.Id.tv_feedback_error);
                        

                        // When a field is missing from the layout, its backing field keeps its
                        // previous value, which is null before the first submit.
                        if (etName != null) { sName = etName.Text; }
                        if (etEmail != null) { sEmailAddress = etEmail.Text.Trim(); }
                         EditText etFeedback = vView.FindViewById<EditText>(Resource.Id.et_feedback_message);
                        if (etFeedback != null) { sFeedback = etFeedback.Text; }
                        sVkrAccounts = string.Empty;
                        if (lAccounts != null && lAccounts.Count > 0)
                        {
                            // Every saved account's card number is sent, for example two accounts
                            // give "1111, 2222".
                            sVkrAccounts = string.Join(", ", lAccounts.Select(x => x.CardNumber));
                        }

                        // The version stays "Version Unknown" unless package info is returned.
                        string sAppInformation, sVersionInformation = "Version Unknown";
                        PackageInfo packageInfo = Activity.PackageManager.GetPackageInfo(Activity.PackageName, 0);
                        if (packageInfo != null)
                        {
                            sVersionInformation = "Version " + packageInfo.VersionName;
                        }
                        sAppInformation = Build.Manufacturer + " " + Build.Model;
                        string sError = string.Empty;
                        // Only the email is validated: empty fails first, then the Android email
                        // pattern. Name and message may be empty.
                        if (string.IsNullOrEmpty(sEmailAddress))
                        {
                            sError = "An email address is required to send feedback.";
                        }
                        else if (!Android.Util.Patterns.EmailAddress.Matcher(sEmailAddress).Matches())
                        {
                            sError = "Please be sure you've entered a valid email address.";
                        }

                        if (string.IsNullOrEmpty(sError))
                        {
                            // The client is disposed when the using block ends, after the awaited
                            // send has completed.
                            using (HttpClient hcClient = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                            {
                                FeedbackBLL fdbBLL = new FeedbackBLL("YOUR_ACCOUNT_NAME", "YOUR_API_KEY", "android-app-feedback", hcClient);
                                // The SDK level, package version, content revision and card list
                                // travel with the user's name, email and message.
                                FeedbackBLL.FeedbackStatus statusCode = await fdbBLL.SendMessageAsync(sName, sEmailAddress, sFeedback, sAppInformation, Build.VERSION.Sdk.ToString(), sVersionInformation, _cpfProfile.Revision, sVkrAccounts);

                                if (statusCode == FeedbackBLL.FeedbackStatus.Success)
                                {
                                    AlertDialog dMessage = new AlertDialog.Builder(Activity).Create();
                                    dMessage.SetIcon(Android.Resource.Drawable.IcDialogAlert);
                                    dMessage.SetTitle("Success!");
                                    dMessage.SetMessage("Your feedback has been sent. Thank you!");
                                    // OK clears the message and the account string, hides any
                                    // earlier error, and starts MainActivity with LoadType "HOME".
                                    dMessage.SetButton("OK", (s, ev) =>
                                    {
                                        etFeedback.Text = string.Empty;
                                        sVkrAccounts = string.Empty;
                                        tvError.Visibility = ViewStates.Gone;
                                        
                                        var intent = new Intent(Activity, typeof(MainActivity));
                                        intent.PutExtra("LoadType", "HOME");
                                        StartActivity(intent);
                                    });
                                    dMessage.Show();
                                }
                                else
                                {
                                    // A failed status re-enables the button but shows no error
                                    // text.
                                    btnSubmitFeedback.Clickable = true;
                                }
                            }                                       
                        }
                        else
                        {
                            tvError.Text = sError;
                            tvError.Visibility = ViewStates.Visible;
                            btnSubmitFeedback.Clickable = true;
                        }

                    }
                    else
                    {
                        if (Activity != null)
                        {
                            // The error text is shown on the UI thread, and only while the
                            // fragment still has an Activity.
                            Activity.RunOnUiThread(() =>
                            {
                                TextView tvError = vView.FindViewById<TextView>(Resource.Id.tv_feedback_error);
                                if (tvError != null) { tvError.Text = GetString(Resource.String.global_no_network_connection); tvError.Visibility = ViewStates.Visible; }
                            });
                        }
                    }
                };
            }

            return vView;
        }

    }
}
