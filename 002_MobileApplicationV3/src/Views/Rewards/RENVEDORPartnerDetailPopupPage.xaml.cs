/*
 * Shows a popup describing a partner, with its logo, a joined title, a description and a link. The
 * constructor fills these views and creates a command that opens the link in the system browser
 * when a connection is reported, or shows a no-connection alert otherwise. Appearing logs a
 * page-load analytics event, and the close button pops the popup.
 */
using Rg.Plugins.Popup.Pages;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Renvedor.MobileApplicationV3.Helpers;
using Xamarin.Forms;
using Xamarin.Essentials;
using Renvedor.MobileApplicationV3.Resx;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms.Xaml;
using Renvedor.MobileApplicationV3.Models.Objects.ExclusiveSavings;

namespace Renvedor.MobileApplicationV3.Views.Rewards
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RenvedorPartnerDetailPopupPage: PopupPage
    {
        public ICommand NavigateCommand { get; private set; }

        public RenvedorPartnerDetailPopupPage(RenvedorPartner pageType)
        {
            InitializeComponent();

            MainThread.BeginInvokeOnMainThread(() =>
            {
                Image.Source = pageType.Logo;
                Title.Text = pageType.Title1 + " " + pageType.Title2;
                Message.Text = pageType.Description;
                // The Url becomes the command parameter, so NavigateCommand receives it as its
                // string argument.
                LearnMore.CommandParameter = pageType.Url;
            });

            NavigateCommand = new Command<string>(url =>
            {
                var networkAccess = Connectivity.NetworkAccess;

                var profile = RenvedorApp.Current.GetDeviceProfile();
                // Either the platform reporting internet access or the device profile's connection
                // flag is enough to try opening the link.
                if (networkAccess == NetworkAccess.Internet || profile.HasConnection)
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
                    });
                }
                else
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await this.DisplayAlert(AppResources._Sorry, AppResources._no_active_connection, AppResources._close);
                    });
                }
            });

            // The page binds to itself so the XAML can reach NavigateCommand.
            BindingContext = this;
        }

        protected override async void OnAppearing()
        {
            // The event name is "default_" plus the runtime class name, such as
            // "default_RenvedorPartnerDetailPopupPage".
            var type = $"default_{GetType().Name}";
            // With ConfigureAwait(false), the analytics call may run off the main thread. A null
            // user id is sent as an empty string.
            var userId = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);
            AnalyticsHelper.AddPageLoadEvent(type, null, userId ?? "");
        }

        void CloseBtn_Clicked(object sender, EventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PopPopupAsync();
            });
        }
    }
}
