/*
 * A Xamarin.Forms page that collects a name, email address and message from the user and sends
 * them, together with device, locale, app-permission and rewards-account details, through a
 * FeedbackBLL messenger. OnAppearing resets the banners and logs a page-load analytics event.
 * SubmitClicked disables the button, checks for internet access, validates the email and message
 * fields, shows a loading overlay, gathers diagnostics, sends, and then shows either a success
 * banner or an error summary. Awaits use ConfigureAwait(false), so every UI change is queued
 * through MainThread.BeginInvokeOnMainThread instead of being made directly.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Resx;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Default
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppFeedbackPage : ContentPage
    {
        public AppFeedbackPage()
        {
            this.InitializeComponent();
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            this.HideValidationMessages();
            // Hides the success banner each time the page is shown, so a banner from an earlier
            // successful send does not reappear.
            MainThread.BeginInvokeOnMainThread(() => { this.SuccessMessageFrame.IsVisible = false; });
            
            // For this class the value is "default_AppFeedbackPage".
            var pageClass = $"default_{GetType().Name}";

            var loggedInUserID = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);
            // An empty string is passed when no user ID is stored.
            AnalyticsHelper.AddPageLoadEvent(pageClass, null, loggedInUserID ?? "");
        }
        private async void SubmitClicked(object sender, EventArgs e)
        {
            // Ignores taps while a submission is in progress. The button is disabled just below
            // and is re-enabled on the no-connection return or at the end of the method.
            if (!this.SubmitButton.IsEnabled) return;

            var isValid = true;
            MainThread.BeginInvokeOnMainThread(() =>
            {
                this.ErrorSummaryFrame.IsVisible = false;
                this.SubmitButton.IsEnabled = false;
            });
            
            // Without internet access, the method shows the no-connection summary, re-enables the
            // button and returns before any validation or sending.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    this.ValidationErrorsSummaryLabel.Text = Resx.AppResources.App_Feedback_No_Connection;
                    this.ErrorSummaryFrame.IsVisible = true;
                    this.SubmitButton.IsEnabled = true;
                });
                return;
            }

            // The email text is trimmed before it is checked. If the field's text is null, null is
            // passed to the validator.
            if (!EntryHelper.IsEmailAddressValid(FeedbackEmail.Text?.Trim()))
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    this.EmailValidationMessage.IsVisible = true;
                    this.FeedbackEmail.PlaceholderColor = (Color)Application.Current.Resources["Red"];
                    isValid = false;
                });
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    this.EmailValidationMessage.IsVisible = false;
                    this.FeedbackEmail.PlaceholderColor = Color.Default;
                });
            }

            // The message must contain at least one non-whitespace character.
            if (string.IsNullOrWhiteSpace(this.FeedbackMessage.Text))
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    this.MessageValidationMessage.IsVisible = true;
                    this.FeedbackMessage.PlaceholderColor = (Color)Application.Current.Resources["Red"];
                    isValid = false;
                });
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    this.MessageValidationMessage.IsVisible = false;
                    this.FeedbackMessage.PlaceholderColor = Color.Default;
                });
            }

            // The loading overlay is shown and the message is sent only when isValid is still true
            // here. Otherwise the method goes straight to re-enabling the button.
            if (isValid)
            {
                MainThread.BeginInvokeOnMainThread(() => DependencyService.Get<ILoadingPageService>().ShowLoadingPage());

                var device = RenvedorApp.Current.GetDeviceProfile();
                var content = RenvedorApp.Current.GetContentProfile();
                // The user is used only to build the rewards-account text, so a null user simply
                // keeps the default value.
                var user = await RenvedorApp.Current.GetUser(device, content).ConfigureAwait(false); //-- this can be null;
                // Feedback is routed to a separate recipient for iOS and for every other platform.
                var messageRecipient = (Device.RuntimePlatform == "iOS") ? "ios-app-feedback" : "android-app-feedback";

                var messenger = new FeedbackBLL(RenvedorApp.Current.GetDeviceProfile(), errorLogger: null, AppSettings.FeedbackFormsBaseUrl, "<SERVICES_ACCOUNT_NAME>", "<SERVICES_ACCOUNT_KEY>", messageRecipient);

                var deviceModel = DeviceInfo.Model;
                var deviceManufacturer = DeviceInfo.Manufacturer;
                var deviceVersion = DeviceInfo.VersionString;
                var devicePlatform = DeviceInfo.Platform.ToString();
                var deviceLocaleDisplayName = CultureInfo.CurrentCulture.DisplayName;
                var deviceRegionDisplayName = new RegionInfo(CultureInfo.CurrentCulture.Name).DisplayName;
                // The permission text starts with " - " and is appended directly after the
                // platform in the device description. That gives text such as "Maker: Model - iOS
                // - Location Always: Granted - Location In Use: Denied - Maps: Unknown".
                var appPermissions = this.GetAppPermissions();
                // The default is replaced only when the user has at least one rewards account. For
                // example, accounts "A1" and "B2" become "A1, B2".
                var vkrInfo = "VKR-NOT-AVAILABLE";
                if(user!=null)
                {   
                    if(user.RewardsAccounts?.Count>0)
                        vkrInfo = string.Join(", ", user.RewardsAccounts.Select(r => r.AccountNumber).ToArray());
                }

                // This produces text such as "14.2 :: (Language: English (United States)) (Region
                // Format: United States)".
                var platformInfo = $"{deviceVersion} :: (Language: {deviceLocaleDisplayName}) (Region Format: {deviceRegionDisplayName})";
                // The version and build are joined with a dot, so version "3.2" and build "45"
                // give "3.2.45".
                var appInfo = $"{AppInfo.VersionString}.{AppInfo.BuildString}";
                var contentVersion = content.Revision;
                // A null name becomes "No Name", while an empty name is sent as it is. Email
                // validation passed above, so the email text is trimmed again here.
                var responseCode = await messenger.SendMessageAsync(
                        FeedbackName.Text ?? "No Name",
                        FeedbackEmail.Text.Trim(),
                        FeedbackMessage.Text,
                        $"{deviceManufacturer}: {deviceModel} - {devicePlatform}{appPermissions}",
                        platformInfo,
                        appInfo,
                        contentVersion,
                        vkrInfo
                        );
                // Only a response code equal to its type's default counts as success. On success
                // the form is cleared and the view scrolls to the top. On failure the user's input
                // is kept and the error summary is shown.
                if(responseCode==default)
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        this.SuccessMessageFrame.IsVisible = true;
                        this.ClearForm();
                        this.AppFeedbackScrollView.ScrollToAsync(0, 0, false);
                    });
                }
                else
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        this.ValidationErrorsSummaryLabel.Text = Resx.AppResources.App_Feedback_Problem_Sending;
                        this.ErrorSummaryFrame.IsVisible = true;
                        this.AppFeedbackScrollView.ScrollToAsync(0, 0, false);
                    });

                }
                // The loading overlay is hidden after either outcome.
                MainThread.BeginInvokeOnMainThread(() => DependencyService.Get<ILoadingPageService>().HideLoadingPage());
            }

            // The button is re-enabled on every path that gets past the connectivity check,
            // including when validation fails.
            MainThread.BeginInvokeOnMainThread(() => this.SubmitButton.IsEnabled = true);
        }
        /// <summary>
        /// Hides the error summary and both field messages. It does not change the success banner
        /// or the placeholder colours.
        /// </summary>
        private void HideValidationMessages()
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                this.ErrorSummaryFrame.IsVisible = false;
                this.EmailValidationMessage.IsVisible = false;
                this.MessageValidationMessage.IsVisible = false;
            });
        }
        /// <summary>
        /// Clears the form after a successful send. It hides the validation messages first and then
        /// empties all three entries.
        /// </summary>
        private void ClearForm()
        {
            this.HideValidationMessages();
            MainThread.BeginInvokeOnMainThread(() =>
            {
                this.FeedbackName.Text = string.Empty;
                this.FeedbackEmail.Text = string.Empty;
                this.FeedbackMessage.Text = string.Empty;
            });
        }
        private void ContactUsClicked(object sender, System.EventArgs e)
        {
            // The browser is opened from the main thread.
            MainThread.BeginInvokeOnMainThread(async () => await Browser.OpenAsync("https://contact.example/contact-us/").ConfigureAwait(false));
        }
        /// <summary>
        /// Checks three permission statuses by blocking on each asynchronous check. Each check has
        /// its own try/catch, so a failure records "Unavailable" for that permission only and the
        /// others are still reported. The parts are joined with " - " and the result has a leading
        /// " - ".
        /// </summary>
        private string GetAppPermissions()
        {
            var result = new System.Collections.Generic.List<string>();

            try
            {
                PermissionStatus status = Permissions.CheckStatusAsync<Permissions.LocationAlways>().ConfigureAwait(false).GetAwaiter().GetResult();
                result.Add( $"Location Always: {FormatStatus(status)}" );
            }
            catch
            {
                result.Add( $"Location Always: Unavailable" );
            }

            try
            {
                PermissionStatus status = Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>().ConfigureAwait(false).GetAwaiter().GetResult();
                result.Add( $"Location In Use: {FormatStatus( status )}" );
            }
            catch
            {
                result.Add( $"Location In Use: Unavailable" );
            }

            try
            {
                PermissionStatus status = Permissions.CheckStatusAsync<Permissions.Maps>().ConfigureAwait(false).GetAwaiter().GetResult();
                result.Add( $"Maps: {FormatStatus( status )}" );
            }
            catch
            {
                result.Add( $"Maps: Unavailable" );
            }

            return " - " + string.Join(" - ", result);
        }
        /// <summary>
        /// Maps Denied, Disabled, Granted and Restricted to their names. Any other status,
        /// including Unknown, becomes "Unknown".
        /// </summary>
        private string FormatStatus(PermissionStatus status)
        {
            var result = string.Empty;
            switch (status)
            {
                case PermissionStatus.Denied:
                    result = "Denied";
                    break;
                case PermissionStatus.Disabled:
                    result = "Disabled";
                    break;
                case PermissionStatus.Granted:
                    result = "Granted";
                    break;
                case PermissionStatus.Restricted:
                    result = "Restricted";
                    break;
                default:
                    result = "Unknown";
                    break;
            }

            return result;
        }
    }
}
