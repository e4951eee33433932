/*
 * Root flyout page: the menu sits in the flyout, and the detail is a navigation page that starts
 * on the splash screen. NavigateFromMenuAsync maps a menu item ID to a new detail page and, for
 * rewards, pushes a page over the home tabs. OnPropertyChanged keeps the menu's marked item in
 * step whenever the detail is replaced, from here or from other pages, and hooks tab changes so
 * the mark follows the visible tab.
 */
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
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
            // Popover shows the flyout over the detail instead of beside it.
            FlyoutLayoutBehavior = FlyoutLayoutBehavior.Popover;
            Flyout = new MenuPage();
            Detail = new NavigationPage(new SplashScreen());
        }

        public async Task NavigateFromMenuAsync(int id)
        {
            Page page = null, pushedPage = null;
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
                    // Whether the user is signed in decides between the account menu and the login
                    // page.
                    page = await RenvedorApp.Current.IsAuthenticated(deviceProfile, contentProfile) ? new AccountMenuPage() : new AccountLoginPage();
                    break;
                case MenuItemType.MyStuff:
                    var homeTabbedPage = new HomeTabbedPage();
                    // Opens the tabs on the MyStuffPage child; First throws if the tabs have no
                    // such child.
                    homeTabbedPage.CurrentPage = homeTabbedPage.Children.OfType<MyStuffPage>().First();
                    page = homeTabbedPage;
                    break;
                case MenuItemType.Rewards:
                    var user = await RenvedorApp.Current.GetUser(deviceProfile, contentProfile);
                    // A user with a rewards account gets the rewards page; otherwise the login
                    // page opens in LoggedOut mode when there is no user, or in LoggedInNoVKR mode
                    // when there is one.
                    pushedPage = user?.CurrentRewardsAccount != null ? new RewardsPage()
                        : new RewardsVkrLogin((int)(user == null ? NoRewardsViewModel.RewardsLoginPageType.LoggedOut : NoRewardsViewModel.RewardsLoginPageType.LoggedInNoVKR));
                    page = new HomeTabbedPage();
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

            // An unknown ID leaves the detail and the menu as they are.
            if (page != null)
            {
                // Replacing Detail runs OnPropertyChanged, which marks Home, so the chosen item
                // has to be marked afterwards or Home would stay marked.
                Detail = new NavigationPage(page);
                ((MenuPage)Flyout).SetMenuItem((MenuItemType)id);
            }

            // Only the rewards case sets a pushed page, and it always sets page to the home tabs
            // as well.
            if (pushedPage != null)
            {
                // The page opens on top of the home tabs; a tab it chooses (the rewards' reservations) shows.
                page.PropertyChanged += async (sender, e) =>
                {
                    // A tab change while the pushed page is still on the stack pops back to the
                    // tabs, so that tab becomes visible.
                    if (e.PropertyName == nameof(TabbedPage.CurrentPage) && Detail.Navigation.NavigationStack.Count > 1)
                    {
                        await Detail.Navigation.PopAsync();
                    }
                };
                await Detail.Navigation.PushAsync(pushedPage);
            }

            // Closes the flyout after any choice, including an unknown ID.
            IsPresented = false;
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Pages that replace the detail themselves (sign in, sign out) lead home: the menu marks Home, so that its other items open again.
            if (propertyName == nameof(Detail) && Flyout is MenuPage menuPage)
            {
                menuPage.SetMenuItem(MenuItemType.Home);

                // Over the home tabs the menu marks the tab that shows: once it is picked, and once a page pushed over the tabs is popped.
                if (Detail is NavigationPage navigationPage && navigationPage.RootPage is HomeTabbedPage tabs)
                {
                    // Runs on tab changes and on navigation changes, but marks an item only while
                    // the tabs are the visible page, e.g. after the rewards page is popped.
                    PropertyChangedEventHandler markTab = (sender, e) =>
                    {
                        if (e.PropertyName == nameof(NavigationPage.CurrentPage) && navigationPage.CurrentPage == tabs)
                        {
                            // Maps the visible tab's index to a menu item, e.g. index 2 marks
                            // Stays.
                            menuPage.SetMenuItem(TabItems[tabs.Children.IndexOf(tabs.CurrentPage)]);
                        }
                    };
                    tabs.PropertyChanged += markTab;
                    navigationPage.PropertyChanged += markTab;
                }
            }
        }

        /// <summary>
        /// Menu items in the order of the home tabs' children; an index beyond this array would
        /// throw, so the two orders must match.
        /// </summary>
        static readonly MenuItemType[] TabItems = { MenuItemType.Home, MenuItemType.FindARenvedor, MenuItemType.Stays, MenuItemType.MyStuff };
    }
}
