/*
 * Gives MapPage loaders that build the campground views for its lists. Each LoadDataTemplate call
 * makes a new view, sets its size, and subscribes the page's handlers, so taps on any row reach
 * MapPage. root must be set before a call, since the handlers are read from it.
 */
using Renvedor.MobileApplicationV3.Views.Shared;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Views.Default
{
    public partial class MapPage
    {
        private sealed class NearbyCampgroundsTemplateLoader
        {
            internal object[] parentValues;
            internal MapPage root;

            internal object LoadDataTemplate()
            {
                // A card 320 wide at the bottom of its cell, for the nearby strip.
                var campgroundItem = new CampgroundListing();
                // The card binds to the item itself, and its height follows the item's
                // ListViewRowHeightRequest.
                campgroundItem.SetBinding(BindingContextProperty, new Binding("."));
                campgroundItem.SetBinding(HeightRequestProperty, new Binding("ListViewRowHeightRequest"));
                campgroundItem.BookingClicked += root.CampgroundListing_BookingClicked;
                campgroundItem.MapClicked += root.CampgroundListing_NavigateClicked;
                campgroundItem.VerticalOptions = LayoutOptions.End;
                campgroundItem.WidthRequest = 320;
                return campgroundItem;
            }
        }

        private sealed class CampgroundsListTemplateLoader
        {
            internal object[] parentValues;
            internal MapPage root;

            internal object LoadDataTemplate()
            {
                // A fixed 120 high with no binding set here, so the card takes the binding context
                // of its cell.
                var campgroundItem = new CampgroundListing { HeightRequest = 120 };
                campgroundItem.BookingClicked += root.CampgroundListing_BookingClicked;
                campgroundItem.MapClicked += root.CampgroundListing_NavigateClicked;
                return campgroundItem;
            }
        }

        private sealed class CampgroundsPhotoTemplateLoader
        {
            internal object[] parentValues;
            internal MapPage root;

            internal object LoadDataTemplate()
            {
                // A 285-high photo card flagged as shown on the map page, bound to the item and
                // wired for favorite and navigate taps.
                var campgroundItem = new HomeCampgroundCard { HeightRequest = 285, IsMapPage = true };
                campgroundItem.SetBinding(BindingContextProperty, new Binding("."));
                campgroundItem.FavoriteClicked += root.CampgroundCard_FavoriteClicked;
                campgroundItem.NavigateClicked += root.CampgroundCard_NavigateClicked;
                return campgroundItem;
            }
        }

        private sealed partial class AutoSuggestTemplateLoader
        {
            internal object[] parentValues;
            internal MapPage root;
        }
    }
}
