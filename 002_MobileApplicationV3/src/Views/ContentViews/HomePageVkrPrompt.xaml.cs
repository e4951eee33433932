/*
 * Shows a rewards card prompt that hides itself when the bound expiration date is more than 90
 * days away, and otherwise shows renewal text. The constructor starts a background load of the
 * user and the stored primary card ID; if the account expires within 90 days, it builds a
 * personalised deep link and marks the prompt as a renewal. Tapping opens that deep link or the
 * general page in the system browser, but only when a connection is reported. All UI changes are
 * posted to the main thread.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePageVkrPrompt : ContentView
    {
        public static readonly BindableProperty VKRRenewProperty =
            BindableProperty.CreateAttached("VkrExpirationDate", typeof(System.DateTime), typeof(Label), defaultValue: new System.DateTime(),
                BindingMode.OneWay, propertyChanged: VkrExpirationDatePropertyChanged);

        private System.Uri _vkrUri = new System.Uri("https://campgrounds.example/value-kard-rewards/");
        private string _vkrDeepLinkBase = "https://campgrounds.example/value-kard-rewards/purchase-step-2/?vkrNumber={0}&postalCode={1}";
        private System.Uri _vkrUriDeepLink;
        private bool _userRenew;

        /// <summary>
        /// Runs on every change of the bound date. For example, an expiration 120 days away hides
        /// the view, while one 30 days away sets the label text and shows the view.
        /// </summary>
        private static void VkrExpirationDatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var content = bindable as HomePageVkrPrompt;
            if ((System.DateTime)newValue > (System.DateTime.Now.AddDays(90)))
            {
                MainThread.BeginInvokeOnMainThread(() => content.IsVisible = false);
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    content.learnMoreTxt.Text = GetVkrPromptString((System.DateTime)newValue);
                    content.IsVisible = true;
                });
            }
        }

        public System.DateTime VkrExpirationDate
        {
            get
            {
                return (System.DateTime)GetValue(VKRRenewProperty);
            }
            set
            {
                SetValue(VKRRenewProperty, value);
            }
        }

        /// <summary>
        /// The background bind is started without being awaited, so the constructor returns before
        /// the user data is loaded.
        /// </summary>
        public HomePageVkrPrompt()
        {
            InitializeComponent();
            // we perform default data binding in case property changed method does not fire
            DefaultDataBind().ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the renew string for dates earlier than 90 days from now, and the
        /// purchase-or-renew string for anything later.
        /// </summary>
        private static string GetVkrPromptString(System.DateTime datetime)
        {
            if (datetime < System.DateTime.Now.AddDays(90))
            {
                return Resx.AppResources._renew;
            }
            else
            {
                return Resx.AppResources._purchase_or_renew;
            }
        }

        /// <summary>
        /// Sets up the state that the tap handler reads. _userRenew stays false, and the deep link
        /// stays null, unless there is a user, a stored card ID and an expiration within 90 days.
        /// </summary>
        private async System.Threading.Tasks.Task DefaultDataBind()
        {
            var deviceProfile = RenvedorApp.Current.GetDeviceProfile();
            var contentProfile = RenvedorApp.Current.GetContentProfile();
            var accountsBLL = new Models.AccountsBLL(deviceProfile, contentProfile);
            var user = await RenvedorApp.Current.GetUser(deviceProfile, contentProfile).ConfigureAwait(false);

            if (user != null && !string.IsNullOrWhiteSpace(await RenvedorApp.Current.Preferences.PrimaryVkrCardID()))
            {
                if (user.CurrentRewardsAccount.ExpirationDate < System.DateTime.Now.AddDays(90))
                {
                    _userRenew = true;
                    // Fills {0} with the card ID and {1} with the postal code. The template field
                    // is overwritten by the result, so its placeholders are gone after this.
                    _vkrDeepLinkBase = string.Format(_vkrDeepLinkBase, await RenvedorApp.Current.Preferences.PrimaryVkrCardID().ConfigureAwait(false), user.CurrentRewardsAccount.PrimaryInformation.PostalCode);
                    _vkrUriDeepLink = new System.Uri(_vkrDeepLinkBase);
                }
            }

            // The button is only ever made visible here; with no connection, it is left as it is.
            if (deviceProfile.HasConnection || deviceProfile.IsWifiConnected)
            {
                MainThread.BeginInvokeOnMainThread(() => LearnMoreBtn.IsVisible = true);
            }
        }

        /// <summary>
        /// Does nothing when no connection is reported. Otherwise, _userRenew chooses the deep link
        /// over the general page.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            var deviceProfile = RenvedorApp.Current.GetDeviceProfile();
            if (deviceProfile.HasConnection || deviceProfile.IsWifiConnected)
            {
                if (_userRenew)
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        // Disabling the button until OpenAsync completes blocks repeated taps from
                        // opening several browser windows.
                        LearnMoreBtn.IsEnabled = false;
                        await Browser.OpenAsync(_vkrUriDeepLink, BrowserLaunchMode.SystemPreferred);
                        LearnMoreBtn.IsEnabled = true;
                    });
                }
                else
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        LearnMoreBtn.IsEnabled = false;
                        await Browser.OpenAsync(_vkrUri, BrowserLaunchMode.SystemPreferred);
                        LearnMoreBtn.IsEnabled = true;
                    });
                }
            }
        }
    }
}
