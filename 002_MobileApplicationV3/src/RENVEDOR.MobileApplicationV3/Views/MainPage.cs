using System.Threading.Tasks;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Views;
using Renvedor.MobileApplicationV3.Views.Accounts;
using Renvedor.MobileApplicationV3.Views.Default;
using Renvedor.MobileApplicationV3.Views.Preferences;
using Renvedor.MobileApplicationV3.Views.Reservations;
using Renvedor.MobileApplicationV3.Views.Rewards;
using Renvedor.MobileApplicationV3.ViewModels;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3
{
    public class MainPage : FlyoutPage
    {
        public MainPage()
        {
            FlyoutLayoutBehavior = FlyoutLayoutBehavior.Popover;
            Flyout = new MenuPage();
            Detail = new NavigationPage(new SplashScreen());
        }

        public async Task NavigateFromMenuAsync(int id)
        {
            Page page = null;
            var deviceProfile = RenvedorApp.Current.GetDeviceProfile();
            var contentProfile = RenvedorApp.Current.GetContentProfile();

            switch ((MenuItemType)id)
            {
                case MenuItemType.Home:
                    page = new HomeTabbedPage();
                    break;
                case MenuItemType.FindARenvedor:
                    page = new FindRenvedorPage();
                    break;
                case MenuItemType.Map:
                    page = new MapPage();
                    break;
                case MenuItemType.Account:
                    page = await RenvedorApp.Current.IsAuthenticated(deviceProfile, contentProfile) ? new AccountMenuPage() : (Page)new AccountLoginPage();
                    break;
                case MenuItemType.MyStuff:
                    page = new MyStuffPage();
                    break;
                case MenuItemType.Rewards:
                    var user = await RenvedorApp.Current.GetUser(deviceProfile, contentProfile);
                    page = user?.CurrentRewardsAccount != null ? new RewardsPage()
                        : (Page)new RewardsVkrLogin((int)(user == null ? NoRewardsViewModel.RewardsLoginPageType.LoggedOut : NoRewardsViewModel.RewardsLoginPageType.LoggedInNoVKR));
                    break;
                case MenuItemType.Stays:
                    page = new ReservationsTabPage();
                    break;
                case MenuItemType.Notification:
                    page = new NotificationPage();
                    break;
                case MenuItemType.Preferences:
                    page = new PreferencesPage();
                    break;
                case MenuItemType.AppFeedback:
                    page = new AppFeedbackPage();
                    break;
                case MenuItemType.About:
                    page = new AboutPage();
                    break;
            }

            if (page != null)
            {
                Detail = new NavigationPage(page);
                ((MenuPage)Flyout).SetMenuItem((MenuItemType)id);
            }

            IsPresented = false;
        }
    }
}
