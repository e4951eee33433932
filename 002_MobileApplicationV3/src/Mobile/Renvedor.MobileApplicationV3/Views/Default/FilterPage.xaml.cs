/*
 * Lets the user set campground filters. The constructor binds a new view model and fills the
 * season picker with the current year and the next two. Each time the page appears, saved filters
 * are reloaded from preferences and the app's current filter is marked as selected. The view
 * model's filter collections are then bound to their layouts with item templates, and a page-load
 * analytics event is recorded.
 */
using System;
using System.Threading.Tasks;
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterPage : ContentPage
    {
        /// <summary>
        /// Serves as the BindingContext and is shared by the constructor, OnAppearing and
        /// LoadSavedFilters.
        /// </summary>
        private FilterPageViewModel _filterPageViewModel;
        public FilterPage()
        {
            InitializeComponent();

            _filterPageViewModel = new FilterPageViewModel();

            BindingContext = _filterPageViewModel;
            // For year N the picker holds "N", "N+1" and "N+2" as strings.
            _filterPageViewModel.CampgroundSeasons.Add(DateTime.Now.Year.ToString());
            _filterPageViewModel.CampgroundSeasons.Add(DateTime.Now.AddYears(1).Year.ToString());
            _filterPageViewModel.CampgroundSeasons.Add(DateTime.Now.AddYears(2).Year.ToString());
            MainThread.BeginInvokeOnMainThread(() =>
            {
                CampgroundSeasonPicker.ItemsSource = _filterPageViewModel.CampgroundSeasons;
            });
        }

        protected override async void OnAppearing()
        {
            await LoadSavedFilters();
            // With no current filter, nothing is preselected here.
            if (RenvedorApp.Current.CampgroundFilter != null)
            {
                _filterPageViewModel.SelectedSavedFilter = new SavedFilter(RenvedorApp.Current.CampgroundFilter, true);
            }
            _filterPageViewModel.LoadFilterAttributes();

            BindableLayout.SetItemsSource(slSiteTypes, _filterPageViewModel.AccommodationFilters);
            BindableLayout.SetItemsSource(slAmenities, _filterPageViewModel.AmenityFilters);
            BindableLayout.SetItemsSource(slSegmentations, _filterPageViewModel.SegementationFilters);
            BindableLayout.SetItemsSource(slSavedFilters, _filterPageViewModel.SavedFilters);
            BindableLayout.SetItemTemplate(slSiteTypes, CreateAccommodationTemplate());
            BindableLayout.SetItemTemplate(slAmenities, CreateAmenityFilterTemplate());
            // The segmentation template gets this page as its parent value. The saved-filter
            // template gets none.
            BindableLayout.SetItemTemplate(slSegmentations, new DataTemplate(new SegmentationTemplate { parentValues = new object[] { this } }.LoadDataTemplate));
            BindableLayout.SetItemTemplate(slSavedFilters, new DataTemplate(new SavedFilterTemplate().LoadDataTemplate));

            var pageName = "default_" + this.GetType().Name;
            // After ConfigureAwait(false) the rest may run off the UI thread, so only the
            // analytics call follows.
            var userId = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);
            // A null user ID is sent as an empty string.
            AnalyticsHelper.AddPageLoadEvent(pageName, null, userId??"");

        }
        private async Task LoadSavedFilters()
        {
            var filters = await RenvedorApp.Current.Preferences.GetCampgroundFiltersAsync();

            // Clearing first stops repeated appearances from adding duplicates to the bound
            // collection.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                _filterPageViewModel.SavedFilters.Clear();
                foreach (var filter in filters)
                {
                    // Matched by ID. It is false for every filter when no current filter exists.
                    bool isSelected = RenvedorApp.Current.CampgroundFilter != null && filter.ID == RenvedorApp.Current.CampgroundFilter.ID;
                    var savedFilter = new SavedFilter(filter, isSelected);
                    _filterPageViewModel.SavedFilters.Add(savedFilter);
                }
            });
        }


    }
}
