/*
 * Builds, in the map page's constructor, the item templates for four lists so that each list
 * creates its item views in code. The suggestion list shows each item as text. The nearby overlay
 * and the campground list both render CampgroundListing rows, and the photo list renders
 * HomeCampgroundCard cards. Every listing or card a template creates subscribes to the page's own
 * click handlers, so booking, map, favorite and navigate taps on any item reach the same page
 * methods. InitializeComponent has to run before the templates are assigned.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using FFImageLoading;
using FFImageLoading.Forms;


using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;

using Xamarin.CommunityToolkit;
using Xamarin.CommunityToolkit.Extensions;

using Renvedor.MobileApplicationV3.Services;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.ViewModels;

using SPV = Renvedor.MobileApplicationV3.ApiClient.SearchParameterValues;
using Renvedor.MobileApplicationV3.Views.SearchParameters;
using Renvedor.MobileApplicationV3.Views.Shared;
using Renvedor.MobileApplicationV3.Models.Enum;
using Renvedor.MobileApplicationV3.Services.Language;


using static Renvedor.MobileApplicationV3.Services.Logger;
using Xamarin.Forms.GoogleMaps;
using HtmlLabel.Forms.Plugin.Abstractions;
using static Renvedor.MobileApplicationV3.ViewModels.CampgroundListItemViewModel;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Sharpnado.Tabs;
using SkiaSharp.Extended.UI.Controls;
using SkiaSharp.Views.Forms;
using Renvedor.MobileApplicationV3.Views.Default;
using Renvedor.MobileApplicationV3.Views.Accounts;
using Microsoft.Extensions.DependencyInjection;
using OperationStatus = Renvedor.MobileApplicationV3.Models.OperationStatus;
using System.Text.Json;
using Renvedor.Platform.Shared.Enums;

namespace Renvedor.MobileApplicationV3.Views.Default
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapPage : ContentPage
    {
        public MapPage()
        {
            // Creates the named controls from the XAML, so assigning templates before this call
            // would hit null fields.
            InitializeComponent();

            autoSuggestListView.ItemTemplate = new DataTemplate(() =>
            {
                Label temp = new Label();
                // The "." path binds the label text to the whole item, so each suggestion is shown
                // through its string form.
                temp.SetBinding(Label.TextProperty, ".");
                return temp;
            });

            NearbyCampgroundsOverlay.ItemTemplate = new DataTemplate(() =>
            {
                var campgroundItem = new CampgroundListing();
                campgroundItem.SetBinding(BindingContextProperty, new Binding("."));
                // Row height comes from each item's ListViewRowHeightRequest, so overlay rows can
                // differ in height, unlike the fixed 120 used in cvCampgroundsList.
                campgroundItem.SetBinding(HeightRequestProperty, new Binding("ListViewRowHeightRequest"));
                campgroundItem.BookingClicked += CampgroundListing_BookingClicked;
                campgroundItem.MapClicked += CampgroundListing_NavigateClicked;
                campgroundItem.VerticalOptions = LayoutOptions.End;
                campgroundItem.WidthRequest = 320;

                return campgroundItem;
            });

            cvCampgroundsList.ItemTemplate = new DataTemplate(() =>
            {
                // No explicit BindingContext binding is set here, so each row takes its item as
                // context through the template's default behaviour.
                var campgroundItem = new CampgroundListing();
                campgroundItem.HeightRequest = 120;
                campgroundItem.BookingClicked += CampgroundListing_BookingClicked;
                campgroundItem.MapClicked += CampgroundListing_NavigateClicked;

                return campgroundItem;
            });

            cvCampgroundsPhoto.ItemTemplate = new DataTemplate(() =>
            {
                var campgroundItem = new HomeCampgroundCard();
                campgroundItem.SetBinding(BindingContextProperty, new Binding(".")); 
                campgroundItem.HeightRequest = 285;
                campgroundItem.IsMapPage = true;
                campgroundItem.FavoriteClicked += CampgroundCard_FavoriteClicked;
                campgroundItem.NavigateClicked += CampgroundCard_NavigateClicked;
                // Cards whose IsFilterMatch reads False are dimmed to 0.6 opacity, and the trigger
                // restores their previous opacity once the value changes.
                campgroundItem.Triggers.Add(new DataTrigger(typeof(HomeCampgroundCard))
                {
                    Binding = new Binding("IsFilterMatch"),
                    Value = "False",
                    Setters = 
                    {
                        new Setter
                        {
                            Property = OpacityProperty,
                            Value = 0.6
                        }
                    }
                });

                return campgroundItem;
            });
        }
    }
}
