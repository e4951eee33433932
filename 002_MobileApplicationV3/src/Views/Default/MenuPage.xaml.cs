/*
 * Builds the navigation menu's item list, binds it to the ListView and keeps one item highlighted
 * as the current page. Tapping a different item hands its id to the main page's
 * NavigateFromMenuAsync. Tapping the highlighted item only closes the flyout. _prevSelectedItemId
 * is the shared state: SetMenuItem writes it and the tap handler compares against it. Because a
 * tap puts the highlight back on the previous item, the highlight moves only when SetMenuItem is
 * called with the new item.
 */
using System;
using System.Collections.Generic;
using Renvedor.MobileApplicationV3.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Renvedor.MobileApplicationV3.Services;
using Renvedor.MobileApplicationV3.Resx;

namespace Renvedor.MobileApplicationV3.Views.Default
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage
    {
        /// <summary>
        /// Id of the item last passed to SetMenuItem, which the tap handler treats as the current
        /// page; the constructor sets it to 0.
        /// </summary>
        int _prevSelectedItemId;
        List<HomeMenuItem> _menuItems;
        /// <summary>
        /// Null when the application's main page is not a MainPage.
        /// </summary>
        MainPage RootPage => Application.Current.MainPage as MainPage;

        public MenuPage()
        {
            InitializeComponent();

            if (_menuItems == null)
            {
                _menuItems = GetMenuItems();
                lvNavigationMenu.ItemsSource = _menuItems;
                // Highlights the first list entry as the starting page.
                SetMenuItem(0);
            }

            //Handling the tap event in the ListView
            lvNavigationMenu.ItemTapped += async (sender, e) =>
            {
                // Ignores taps that carry no item.
                if (e.Item == null)
                {
                    return;
                }

                // Id is a MenuItemType enum, cast to int so it can be compared with the stored id
                // and later used as a list index.
                int selectedItemId = (int)(e.Item as HomeMenuItem).Id;

                //If the same item is selected, we close the menu and return.
                if (_prevSelectedItemId == selectedItemId)
                {
                    // Hides the flyout on the UI thread; the selection and the stored id stay
                    // unchanged.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        (Application.Current.MainPage as FlyoutPage).IsPresented = false;
                    });
                    return;
                }

                //We set the previously selected menu item back to be the selected item in our ListView
                SetMenuItem(_prevSelectedItemId);

                //Then we call the NavigateFromMenuAsync method in MainPage with the tapped menu item.
                await RootPage.NavigateFromMenuAsync(selectedItemId);
            };
        }

        public void SetMenuItem(int menuItemTypeInt)
        {
            _prevSelectedItemId = menuItemTypeInt;

            //We use the MainThread to select the menu item
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // Indexes the list by the id, so an item's position must equal its Id's integer
                // value; for example, id 2 selects the third entry. An id past the last index
                // fails with an out-of-range exception when the queued action runs.
                lvNavigationMenu.SelectedItem = _menuItems[menuItemTypeInt];
            });
        }

        /// <summary>
        /// Lets callers pass the enum directly; it converts to the same int that is used as the
        /// list index.
        /// </summary>
        public void SetMenuItem(MenuItemType item)
        {
            int menuItemTypeInt = (int)item;
            SetMenuItem(menuItemTypeInt);
        }

        List<HomeMenuItem> GetMenuItems()
        {
            // List order sets the index each id maps to in SetMenuItem, so the entries must follow
            // the enum's integer order.
            return new List<HomeMenuItem>
            {
                new HomeMenuItem { Id = MenuItemType.Home, Title = AppResources.Menu_Home, IconCode="\uf015", AutomationID = "MenuPage_Home_Item" },
                new HomeMenuItem { Id = MenuItemType.FindARenvedor, Title = AppResources.Menu_Find_A_Renvedor, IconCode="\uf002", AutomationID = "MenuPage_FindAKOA_Item" },
                new HomeMenuItem { Id = MenuItemType.Map, Title = AppResources.Menu_Map, IconCode="\uf59f", AutomationID = "MenuPage_Map_Item" },
                new HomeMenuItem { Id = MenuItemType.Account, Title = AppResources.Menu_Account, IconCode="\uf007", AutomationID = "MenuPage_Account_Item" },
                new HomeMenuItem { Id = MenuItemType.MyStuff, Title = AppResources.Menu_My_Stuff, IconCode="\uf499", AutomationID = "MenuPage_MyStuff_Item" },
                new HomeMenuItem { Id = MenuItemType.Rewards, Title = AppResources.Menu_Rewards, IconCode="\uf005", AutomationID = "MenuPage_Rewards_Item" },
                new HomeMenuItem { Id = MenuItemType.Stays, Title = AppResources.Menu_My_Reservations, IconCode="\uf274", AutomationID = "MenuPage_Stays_Item"},
                new HomeMenuItem { Id = MenuItemType.Notification, Title = AppResources.Menu_Notifications, IconCode="\uf8fa", AutomationID = "MenuPage_Notifications_Item" },
                new HomeMenuItem { Id = MenuItemType.Preferences, Title = AppResources.Menu_Preferences, IconCode="\uf013", AutomationID = "MenuPage_Preferences_Item" },
                new HomeMenuItem { Id = MenuItemType.AppFeedback, Title = AppResources.Menu_App_Feedback, IconCode="\uf075", AutomationID = "MenuPage_AppFeedback_Item" },
                new HomeMenuItem { Id = MenuItemType.About, Title = AppResources.Menu_About, IconCode="\uf05a", AutomationID = "MenuPage_About_Item" }
            };
        }
    }
}
