/*
 * Builds the two data templates this page uses to render collection items: campground listings and
 * search availability cards. Each factory creates a fresh view per item and wires its events to
 * handlers on this page, so booking, tap and map requests from any row reach the page.
 */
using Renvedor.MobileApplicationV3.Models.Interfaces;
using Renvedor.MobileApplicationV3.ViewModels;
using Renvedor.MobileApplicationV3.Views.ContentViews;
using Renvedor.MobileApplicationV3.Views.Shared;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Views.Default
{
    public partial class FindRenvedorPage : ContentPage, IHasCollectionView
    {
        #region --- Templates ---

            private DataTemplate CreateCampgroundListingTemplate()
            {
                return new DataTemplate(() =>
                {
                    CampgroundListing listing = new CampgroundListing()
                    {
                        Padding = new Thickness(10, 0)
                    };

                    listing.BookingClicked += CampgroundListing_BookingClicked;
                    listing.Campground_Tapped += CampgroundListing_Campground_Tapped;
                    // Each row's height comes from its own item's view model rather than a fixed
                    // size.
                    listing.SetBinding(VisualElement.HeightRequestProperty, nameof(CampgroundListItemViewModel.ListViewRowHeightRequest));
                    listing.MapClicked += CampgroundCard_NavigateClicked;

                    // Rows whose IsFilterMatch reads False stay listed but fade to 0.6 opacity,
                    // and return to full opacity when the value changes.
                    DataTrigger filterMatchTrigger = new DataTrigger(typeof(CampgroundListing))
                    {
                        Binding = new Binding("IsFilterMatch"),
                        Value = "False"
                    };
                    filterMatchTrigger.Setters.Add(new Setter()
                    {
                        Property = VisualElement.OpacityProperty,
                        Value = 0.6
                    });
                    listing.Triggers.Add(filterMatchTrigger);

                    return listing;
                });
            }

            private DataTemplate CreateSearchAvailabilityCardTemplate()
            {
                return new DataTemplate(() =>
                {
                    SearchAvailabilityCard card = new SearchAvailabilityCard();

                    // Binding to "." makes the item itself the card's context.
                    card.SetBinding(BindableObject.BindingContextProperty, ".");
                    card.HeightRequest = 315;
                    // Map clicks from listings and from these cards share one handler.
                    card.NavigateClicked += CampgroundCard_NavigateClicked;
                    card.WidthRequest = 320;

                    return card;
                });
            }

        #endregion
    }
}
