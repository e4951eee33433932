/*
 * Code-behind for a search page with three search modes, plus a button that opens a map. The
 * constructor picks the ID used for refresh: the parsed argument, or else the ID stored with the
 * user's location. Changing the segmented control swaps the header template that the view model
 * shows. The map button pushes a new page: a location-access view when location permission is
 * missing, otherwise a map centred on the last known position.
 */
using Renvedor.DataModel.Objects;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Models.Constants;
using Renvedor.MobileApplicationV3.Models.Interfaces;
using Renvedor.MobileApplicationV3.Resx;
using Renvedor.MobileApplicationV3.ViewModels;
using System;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Default
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FindRenvedorPage : ContentPage, IHasCollectionView
    {
        #region Properties
        public int LastItemAppearedRenvedorID { get; set; }
        public int RenvedorIDForRefresh { get; set; }
        #endregion

        #region Initialization
        public FindRenvedorPage(string renvedorIDForRefresh = null)
        {
            InitializeComponent();

            SearchTypeSegmentedControl.SelectChanged += CategorySegmentedControl_SelectedSegmentChanged;

            // int.Parse throws if the argument is not numeric text; only null falls back to the
            // stored location ID.
            if (renvedorIDForRefresh != null)
                RenvedorIDForRefresh = int.Parse(renvedorIDForRefresh);
            else
                RenvedorIDForRefresh = MemoryData.UserLocation.LocationRenvedorID;
        }
        #endregion

        #region Methods
        void ShowMapButton_Tapped(object sender, EventArgs e)
        {
            // Either in-use or always-on location permission is enough to show the map.
            bool locationPermissionGranted = (MemoryData.PermissionData.IsLocationsInUse || MemoryData.PermissionData.IsLocationAlways);

            Page page;
            PageNavigationBar navigationBar;

            if (locationPermissionGranted == false)
            {
                page = new BasePage(
                    AppResources.Explore,
                    new AccesslocationServicesView()
                );
                navigationBar = new PageNavigationBar(page.Title, PageActionTypes.Back);

            }
            else
            {
                // The span is 0.5 degrees of latitude and of longitude around the last stored
                // location.
                var mapSpan = new MapSpan(new Position(MemoryData.UserLocation.LastLocation.Latitude, MemoryData.UserLocation.LastLocation.Longitude), 0.5, 0.5);
                var map = new ExtendedMap(mapSpan)
                {
                    IsShowingUser = true,
                    ShowMoreLocationActions = false,
                    IsShowingFavourites = true
                };

                page = new BasePage(
                    AppResources.Explore,
                    map
                );
                // Only the map page gets a refresh action; the permission page offers Back alone.
                navigationBar = new PageNavigationBar(page.Title, PageActionTypes.BackRefresh);

            }

            // The margin is cleared on the inner view before it is wrapped, so it reaches the
            // original content and not the loader.
            page.Content.Margin = new Thickness(0);

            page.Content = new CenterLoader(page.Content);

            page.SetNavigationBar(navigationBar);

            Navigation.PushAsync(page);
        }

        void CategorySegmentedControl_SelectedSegmentChanged(object sender, Sharpnado.Tabs.TabSelectionChangedEventArgs e)
        {
            // NewPosition goes through its string form and is parsed back to an int.
            int index = int.Parse(e.NewPosition.ToString());
            // If the index is not 0, 1 or 2, this empty template is what the view model receives.
            DataTemplate template = new DataTemplate();

            switch (index)
            {
                case 0:
                    template = (DataTemplate)MemoryData.ModelDataTemplates[ModelDataTemplatesEnum.FindARenvedorSearchByLocation];
                    break;
                case 1:
                    template = (DataTemplate)MemoryData.ModelDataTemplates[ModelDataTemplatesEnum.FindARenvedorSearchByHandle];
                    break;
                case 2:
                    template = (DataTemplate)MemoryData.ModelDataTemplates[ModelDataTemplatesEnum.FindARenvedorSearchByID];
                    break;
            }

            ((FindRenvedorPageViewModel)BindingContext).SelectedHeaderViewType = template;
        }
        #endregion



    }
}
