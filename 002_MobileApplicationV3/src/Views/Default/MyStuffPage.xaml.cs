/*
 * Lists links on the My Stuff page and opens the page each link stands for. The constructor binds
 * two fixed links to the collection view. OnAppearing adds a third, reservations link once a user
 * is found and then logs a page-load event. Both the selection handler and the image button
 * handler pass a link ID to NavigateToPageAsync.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Resx;
using Renvedor.MobileApplicationV3.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Views.Default
{
    public partial class MyStuffPage: ContentPage
    {
        /// <summary>
        /// The constructor and OnAppearing both use this collection; because it is observable, the
        /// later Add shows up in the bound view without resetting ItemsSource.
        /// </summary>
        private ObservableCollection<MyStuffLink> _myStuffLinks;

        public MyStuffPage()
        {
            InitializeComponent();

            var list = new List<MyStuffLink>
            {
                new MyStuffLink
                {
                    ID = 1,
                    LinkTitle = AppResources.MyStuff_Recent_Campground_Title,
                    LinkSubTitle = AppResources.MyStuff_Recent_Campground_Message,
                    Icon = "\uF017"
                },
                new MyStuffLink() {ID= 2, LinkTitle = AppResources.MyStuff_Favorite_Campground_Title, LinkSubTitle = AppResources.MyStuff_Favorite_Campground_Message, Icon = "\uF004"},
            };

            _myStuffLinks = new ObservableCollection<MyStuffLink>(list);
            MyStuffLinksCollectionView.ItemsSource = _myStuffLinks;
        }

        protected override async void OnAppearing()
        {
            
            var contentProfile = RenvedorApp.Current.GetContentProfile();
            var deviceProfile = RenvedorApp.Current.GetDeviceProfile();
            var user = await RenvedorApp.Current.GetUser(deviceProfile, contentProfile).ConfigureAwait(false);

            // Stops the ID 3 link from being added twice on repeated appearances; when this
            // returns, the analytics event below is not logged either.
            if (_myStuffLinks.Any(x => x.ID == 3) || user == null)
            {
                return;
            }

            // After ConfigureAwait(false) the code may run off the UI thread, so the bound
            // collection is changed on the main thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                var link = new MyStuffLink() { ID = 3, LinkTitle = AppResources.MyStuff_Reservations_Title, LinkSubTitle = AppResources.MyStuff_Reservations_Message, Icon = "\uF274" };

                _myStuffLinks.Add(link);
            });


            var pageTitle = $"default_{GetType().Name}";
            var loggedInUserId = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);
            AnalyticsHelper.AddPageLoadEvent(pageTitle, null,  loggedInUserId ??  "");
        }

        private void ViewImageButton_Clicked(object sender, EventArgs e)
        {
            if (!(sender is ImageButton itemButton))
                return;

            // The cast throws unless CommandParameter holds a boxed int.
            var linkId = (int)itemButton.CommandParameter;
            NavigateToPageAsync(linkId);
        }

        private void NavigateToPageAsync(int linkId)
        {
            // IDs 1 and 2 push a page onto the flyout detail's navigation stack; ID 3 switches the
            // home tabs instead; any other ID does nothing.
            if (linkId == 1)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new MyStuff.RecentCampgrounds());
                });
            }
            else if (linkId == 2)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new MyStuff.FavoriteCampgrounds());
                });
            }
            else if (linkId == 3)
            {
                // Expects the flyout detail to be a NavigationPage rooted at HomeTabbedPage;
                // otherwise a cast throws InvalidCastException.
                var v2 = (Default.HomeTabbedPage)((NavigationPage)((FlyoutPage)Application.Current.MainPage).Detail).RootPage;
                v2.SetChildrenView(2);
            }
        }

        private void MyStuffLinksCollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing SelectedItem below raises this handler again with an empty selection, which
            // this check skips; clearing it lets the same link be tapped again.
            if (e.CurrentSelection.Count > 0)
            {
                if (!(e.CurrentSelection[0] is MyStuffLink selectedItem))
                    return;

                ((CollectionView) sender).SelectedItem = null;

                NavigateToPageAsync(selectedItem.ID);
            }
        }
    }
}
