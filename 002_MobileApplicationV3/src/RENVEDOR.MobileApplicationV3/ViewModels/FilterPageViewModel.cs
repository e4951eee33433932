/*
 * Backs a campground filter page: it holds selectable lists of accommodations, amenities and
 * segmentations, three mutually exclusive toggles (open now, open all year, chosen dates) with
 * their date pickers, and a list of saved filters. The lists stay empty until LoadFilterAttributes
 * fills them, either blank or from the selected saved filter; commands then flip single items,
 * toggles and saved-filter selection. Applying builds a CampgroundFilter through FilterHelper,
 * stores it in RenvedorApp.Current.CampgroundFilter and pops the page, while saving either updates
 * the selected saved filter in Preferences or opens a FilterSavePopup to name a new one. Property
 * setters cascade: the season sets date ranges, the start date raises the end-date minimum, and
 * each toggle switches the others off.
 */
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models;
using static Renvedor.MobileApplicationV3.Models.Campground;
using Renvedor.MobileApplicationV3.Views.ContentViews;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.ViewModels
{
    public class FilterPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Rebuilt by LoadAccommodationsAsync and flipped by AccommodationCommand; FilterHelper
        /// reads these items when a filter is applied or saved.
        /// </summary>
        public ObservableCollection<AccommodationFilter> AccommodationFilters;
        public ObservableCollection<AmenityFilter> AmenityFilters;
        public ObservableCollection<SegmentationFilter> SegementationFilters;
        /// <summary>
        /// Season strings that SetDatePicker parses as years; index 0 is handled as the current
        /// season. Nothing in this class adds to it, so the season setters only move the pickers
        /// once the list has been filled.
        /// </summary>
        public List<string> CampgroundSeasons;
        public List<CampgroundFilter> CampgroundFilters;
        /// <summary>
        /// Currently chosen season string; it need not be an entry of CampgroundSeasons.
        /// </summary>
        string _campgroundSeasonValue;
        /// <summary>
        /// The saved filter the page is editing, or null when the page edits a fresh filter; Apply,
        /// Save and Clear all branch on it.
        /// </summary>
        SavedFilter _selectedSavedFilter;
        bool _isChooseDatesToggled;
        bool _isOpenNowToggled;
        bool _isOpenAllYearToggled;
        ObservableCollection<SavedFilter> _savedFilters;
        DateTime _startDatePicker;
        DateTime _endDatePicker;

        public IAsyncCommand SaveFilterCommand { get; }

        public ICommand ApplyFilterCommand { get; }

        public ICommand DeleteFilterCommand { get; }

        public ICommand ClearFilterCommand { get; }

        public ICommand FilterSelectCommand { get; }

        public ICommand SwitchToggleCommand { get; }

        public ICommand AccommodationCommand { get; }

        public ICommand SegmentationCommand { get; }

        public ICommand AmenitiesCommand { get; }

        /// <summary>
        /// Bound season text. A value found in CampgroundSeasons also moves the date picker limits
        /// and dates through SetDatePicker; a value not in the list is stored without touching the
        /// pickers.
        /// </summary>
        public string CampgroundSeasonValue
        {
            get => _campgroundSeasonValue;
            set
            {
                // The field is written before SetDatePicker runs, so SetDatePicker writing the
                // same value back fails this check and does not recurse.
                if (value != _campgroundSeasonValue)
                {
                    _campgroundSeasonValue = value;
                    int dateIndex = CampgroundSeasons.IndexOf(value);
                    if (dateIndex >= 0)
                        SetDatePicker(dateIndex);
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Index view of the season for a picker: the getter yields -1 when the current value is
        /// not in CampgroundSeasons, and the setter ignores negative indexes; an index past the end
        /// throws.
        /// </summary>
        public int CampgroundSeason
        {
            get => CampgroundSeasons.IndexOf(CampgroundSeasonValue);
            set
            {
                if (value >= 0)
                    CampgroundSeasonValue = CampgroundSeasons[value];
            }
        }

        DateTime _minCloseDateTimePickerValue = DateTime.Now;

        /// <summary>
        /// Earliest selectable end date. Raising it also pushes EndDatePicker up to the new minimum
        /// when the end is earlier, so the end never sits below its minimum; lowering it leaves the
        /// end alone.
        /// </summary>
        public DateTime MinCloseDateTimePickerValue
        {
            get => _minCloseDateTimePickerValue;
            set
            {
                if (value != _minCloseDateTimePickerValue)
                {
                    if (EndDatePicker < value)
                    {
                        EndDatePicker = value;
                    }
                    _minCloseDateTimePickerValue = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Both maximums start at the last day of the current year until SetDatePicker replaces
        /// them for the chosen season.
        /// </summary>
        DateTime _maxCloseDateTimePickerValue = new DateTime(DateTime.Today.Year, 12, 31);

        public DateTime MaxCloseDateTimePickerValue
        {
            get => _maxCloseDateTimePickerValue;
            set
            {
                if (value != _maxCloseDateTimePickerValue)
                {
                    _maxCloseDateTimePickerValue = value;
                    OnPropertyChanged();
                }
            }
        }

        DateTime _maxStartDateTimePickerValue = new DateTime(DateTime.Today.Year, 12, 31);

        public DateTime MaxStartDateTimePickerValue
        {
            get => _maxStartDateTimePickerValue;
            set
            {
                if (value != _maxStartDateTimePickerValue)
                {
                    _maxStartDateTimePickerValue = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Starts at the current date and time, not midnight, so the earliest start is today.
        /// </summary>
        DateTime _minDateTimePickerValue = DateTime.Now;

        public DateTime MinStartDatePickerValue
        {
            get => _minDateTimePickerValue;
            set
            {
                if (value != _minDateTimePickerValue)
                {
                    _minDateTimePickerValue = value;
                    OnPropertyChanged();
                }
            }
        }

        public SavedFilter SelectedSavedFilter
        {
            get => _selectedSavedFilter;
            set
            {
                if (_selectedSavedFilter != value)
                {
                    _selectedSavedFilter = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Turning dates on fills today to tomorrow and switches off the other two toggles; turning
        /// it off sets both dates to DateTime.MinValue, which Apply and Save ignore because they
        /// only read the dates while this toggle is on.
        /// </summary>
        public bool IsChooseDatesToggled
        {
            get => _isChooseDatesToggled;
            set
            {
                if (_isChooseDatesToggled != value)
                {
                    // Stored before the cascade, so when the other toggles' setters run they see
                    // this one already on; their own cascades only act when set to true, so no
                    // loop occurs.
                    _isChooseDatesToggled = value;
                    if (value)
                    {
                        StartDatePicker = DateTime.Today;
                        EndDatePicker = DateTime.Today.AddDays(1);
                        IsOpenAllYearToggled = false;
                        IsOpenNowToggled = false;
                    }
                    else
                    {
                        StartDatePicker = DateTime.MinValue;
                        EndDatePicker = DateTime.MinValue;
                    }
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Switching this on clears the other two toggles; switching it off changes nothing else,
        /// so all three may be off together.
        /// </summary>
        public bool IsOpenNowToggled
        {
            get => _isOpenNowToggled;
            set
            {
                if (_isOpenNowToggled != value)
                {
                    _isOpenNowToggled = value;
                    if (value)
                    {
                        IsChooseDatesToggled = false;
                        IsOpenAllYearToggled = false;
                    }

                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Same rule as IsOpenNowToggled: on clears the other two, off leaves them as they are.
        /// </summary>
        public bool IsOpenAllYearToggled
        {
            get => _isOpenAllYearToggled;
            set
            {
                if (_isOpenAllYearToggled != value)
                {
                    _isOpenAllYearToggled = value;
                    if (value)
                    {
                        IsChooseDatesToggled = false;
                        IsOpenNowToggled = false;
                    }
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The setter always notifies, even for the same instance. The CollectionChanged handler
        /// that keeps IsSavedFiltersVisible current is attached in the constructor to the
        /// collection created there.
        /// </summary>
        public ObservableCollection<SavedFilter> SavedFilters
        {
            get => _savedFilters;
            set
            {
                _savedFilters = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Each new start also becomes the minimum end date, which may drag EndDatePicker forward
        /// through that setter; for example a start two days after the current end moves the end to
        /// equal the start.
        /// </summary>
        public DateTime StartDatePicker
        {
            get => _startDatePicker;
            set
            {
                if (_startDatePicker != value)
                {
                    _startDatePicker = value;
                    MinCloseDateTimePickerValue = value;
                    OnPropertyChanged();
                }
            }
        }

        public DateTime EndDatePicker
        {
            get => _endDatePicker;
            set
            {
                if (_endDatePicker != value)
                {
                    _endDatePicker = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Computed on each read; SavedFilters_CollectionChanged raises its change notice whenever
        /// items are added, removed, replaced or cleared.
        /// </summary>
        public bool IsSavedFiltersVisible => SavedFilters.Count > 0;

        public FilterPageViewModel()
        {
            // The item-taking commands receive the tapped list entry as their parameter.
            AccommodationCommand = new Command<AccommodationFilter>((item) => AccommodationFilterSelected(item));
            SegmentationCommand = new Command<SegmentationFilter>((item) => SegmentationFilterSelected(item));
            AmenitiesCommand = new Command<AmenityFilter>((item) => AmenityFilterSelected(item));
            SaveFilterCommand = new AsyncCommand(SaveFilter);
            ApplyFilterCommand = new Command(ApplyFilter);
            ClearFilterCommand = new Command(ClearFilter);
            FilterSelectCommand = new Command<SavedFilter>((selectedFilter) =>
            {
                FilterSelected(selectedFilter);
            });
            // The parameter is a CampgroundFilter ID. The item is taken out of the bound list
            // first, then deleted from Preferences, then the selection is cleared; if no item has
            // that ID the removal finds nothing and changes nothing.
            DeleteFilterCommand = new AsyncCommand<int>(async (arg) =>
            {
                SavedFilters.Remove(SavedFilters.FirstOrDefault(x => x.CampgroundFilter.ID == arg));
                await RenvedorApp.Current.Preferences.DeleteCampgroundFilterAsync(arg);
                SelectedSavedFilter = null;
            });

            // SavedFilters is created through its setter, which raises a change notice, before the
            // handler below is attached.
            CampgroundSeasons = new List<string>();
            AccommodationFilters = new ObservableCollection<AccommodationFilter>();
            AmenityFilters = new ObservableCollection<AmenityFilter>();
            SegementationFilters = new ObservableCollection<SegmentationFilter>();
            SavedFilters = new ObservableCollection<SavedFilter>();
            CampgroundFilters = new List<CampgroundFilter>();
            SavedFilters.CollectionChanged += SavedFilters_CollectionChanged;
        }

        void SavedFilters_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("IsSavedFiltersVisible");
        }

        /// <summary>
        /// With a saved filter selected, clearing drops that selection and the app-wide filter and
        /// leaves the page; with none selected it only resets the controls and stays.
        /// </summary>
        void ClearFilter()
        {
            if (SelectedSavedFilter != null)
            {
                SelectedSavedFilter = null;
                RenvedorApp.Current.CampgroundFilter = null;

                // Navigation runs on the main thread; the main page must be a FlyoutPage, or the
                // cast throws.
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PopAsync();
                });
            }
            else
            {
                ClearAllToggles();
            }
        }

        /// <summary>
        /// Builds a filter from the current controls, picks what becomes the app-wide filter, then
        /// always leaves the page.
        /// </summary>
        void ApplyFilter()
        {
            CampgroundFilter campgroundFilter;
            // Only with the date toggle on are the start, end and season passed; otherwise the
            // overload without dates is used, so dates left in the pickers are never applied.
            if (IsChooseDatesToggled)
            {
               campgroundFilter = FilterHelper.SetCampgroundFilter(AccommodationFilters,
                                                                                 AmenityFilters,
                                                                                 SegementationFilters,
                                                                                 StartDatePicker,
                                                                                 EndDatePicker,
                                                                                 IsOpenAllYearToggled,
                                                                                 IsOpenNowToggled,
                                                                                 CampgroundSeasonValue);
            }
            else  
            {
                campgroundFilter = FilterHelper.SetCampgroundFilter(AccommodationFilters,
                                                                                 AmenityFilters,
                                                                                 SegementationFilters,
                                                                                 IsOpenAllYearToggled,
                                                                                 IsOpenNowToggled);
            }

            // Decision table: empty filter and no saved selection gives null; empty filter with a
            // saved selection also gives null; a filter matching the selected saved one reuses
            // that saved instance, which keeps its ID and name; any other non-empty filter is
            // applied as a new unsaved one.
            if (FilterHelper.IsFilterEmpty(campgroundFilter) && SelectedSavedFilter == null)
            {
                RenvedorApp.Current.CampgroundFilter = null;
            }
            else
            {
                if (SelectedSavedFilter != null)
                {
                    if (FilterHelper.IsFilterEmpty(campgroundFilter))
                    {
                        RenvedorApp.Current.CampgroundFilter = null;
                    }
                    else if (IsFiltersSame(campgroundFilter, SelectedSavedFilter.CampgroundFilter))
                    {
                        RenvedorApp.Current.CampgroundFilter = SelectedSavedFilter.CampgroundFilter;
                    }
                    else
                    {
                        RenvedorApp.Current.CampgroundFilter = campgroundFilter;
                    }
                }
                else
                {
                    if (!FilterHelper.IsFilterEmpty(campgroundFilter))
                    {
                        RenvedorApp.Current.CampgroundFilter = campgroundFilter;
                    }
                }
            }

            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PopAsync();
            });
        }

        /// <summary>
        /// Builds the filter the same way ApplyFilter does, then either names it through a popup or
        /// overwrites the selected saved filter.
        /// </summary>
        async Task SaveFilter()
        {
            CampgroundFilter campgroundFilter;
            if (IsChooseDatesToggled)
            {
                campgroundFilter = FilterHelper.SetCampgroundFilter(AccommodationFilters,
                                                                                 AmenityFilters,
                                                                                 SegementationFilters,
                                                                                 StartDatePicker,
                                                                                 EndDatePicker,
                                                                                 IsOpenAllYearToggled,
                                                                                 IsOpenNowToggled,
                                                                                 CampgroundSeasonValue);
            }
            else
            {
                campgroundFilter = FilterHelper.SetCampgroundFilter(AccommodationFilters,
                                                                                 AmenityFilters,
                                                                                 SegementationFilters,
                                                                                 IsOpenAllYearToggled,
                                                                                 IsOpenNowToggled);
            }

            // No saved selection means a new filter: the popup is shown and FilterSavePopup_Saved
            // adds the entry once the popup raises OnSaved.
            if (SelectedSavedFilter == null)
            {
                FilterSavePopup filterSavePopup = new FilterSavePopup(campgroundFilter);
                filterSavePopup.OnSaved += FilterSavePopup_Saved;
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushPopupAsync(filterSavePopup);
                });
            }
            else
            {
                // A selected filter with a non-zero ID is overwritten in place: the new criteria
                // take its ID and name, become the app-wide filter and are written to Preferences.
                // An ID of zero goes through the naming popup instead.
                if (SelectedSavedFilter.CampgroundFilter.ID != 0)
                {
                    campgroundFilter.ID = SelectedSavedFilter.CampgroundFilter.ID;
                    campgroundFilter.Name = SelectedSavedFilter.CampgroundFilter.Name;
                    RenvedorApp.Current.CampgroundFilter = campgroundFilter;
                    await RenvedorApp.Current.Preferences.UpdateCampgroundFilterAsync(campgroundFilter);
                }
                else
                {
                    FilterSavePopup filterSavePopup = new FilterSavePopup(campgroundFilter);
                    filterSavePopup.OnSaved += FilterSavePopup_Saved;
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushPopupAsync(filterSavePopup);
                    });
                }

                // Runs in both inner branches, including right after the popup is pushed, without
                // waiting for the user to save there. The list is rebuilt on the main thread,
                // marking as selected the entry whose ID matches the app-wide filter's ID.
                var filters = await RenvedorApp.Current.Preferences.GetCampgroundFiltersAsync();
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    SavedFilters.Clear();
                    foreach (CampgroundFilter filter in filters)
                    {
                        bool filterSelected = RenvedorApp.Current.CampgroundFilter != null && filter.ID == RenvedorApp.Current.CampgroundFilter.ID;
                        SavedFilter savedFilter = new SavedFilter(filter, filterSelected);
                        SavedFilters.Add(savedFilter);
                    }
                });
            }
        }

        /// <summary>
        /// Deselects every entry, then adds and selects a new entry wrapping whatever
        /// RenvedorApp.Current.CampgroundFilter holds when the popup raises OnSaved.
        /// </summary>
        void FilterSavePopup_Saved(object sender, EventArgs e)
        {
            foreach (var filter in SavedFilters)
            {
                filter.FilterSelected = false;
            }
            var savedFilter = new SavedFilter(RenvedorApp.Current.CampgroundFilter, true);
            SavedFilters.Add(savedFilter);
            SelectedSavedFilter = savedFilter;
        }

        /// <summary>
        /// Compares two filters by content: list counts, then accommodations and amenities by Name,
        /// segmentations by Contains, then both flags, then exact start and end times. A null list
        /// and an empty list give different counts (null versus 0), so they do not match.
        /// </summary>
        bool IsFiltersSame(CampgroundFilter first, CampgroundFilter second)
        {
            bool isSame = true;

            if (first == null && second == null)
                return true;

            if (first.Accommodations?.Count != second.Accommodations?.Count ||
                first.Amenities?.Count != second.Amenities?.Count ||
                first.Segmentations?.Count != second.Segmentations?.Count)
                return false;

            // Each item of the first filter must be found in the second; with equal counts this is
            // the membership test, and order does not matter.
            if (first.Accommodations != null || second.Accommodations != null)
            {
                foreach (var accommodation in first.Accommodations)
                {
                    if (second.Accommodations?.Find(x => x.Name == accommodation.Name) == null)
                        return false;
                }
            }

            if (first.Amenities != null || second.Amenities != null)
            {
                foreach (var amenity in first.Amenities)
                {
                    if (second.Amenities.Find(x => x.Name == amenity.Name) == null)
                        return false;
                }
            }

            if (first.Segmentations != null || second.Segmentations != null)
            {
                foreach (var segmentation in first.Segmentations)
                {
                    if (!second.Segmentations.Contains(segmentation))
                        return false;
                }
            }

            if (first.OpenNow != second.OpenNow)
                return false;

            if (first.OpenAllYear != second.OpenAllYear)
                return false;

            DateTime firstStartDate = first.StartDate;
            DateTime secondStartDate = second.StartDate;

            DateTime firstEndDate = first.EndDate;
            DateTime secondEndDate = second.EndDate;


            // DateTime.Compare includes the time of day, so two dates on the same day at different
            // times do not match.
            int startDateCompareResult = DateTime.Compare(firstStartDate, secondStartDate);
            int endateCompareResult = DateTime.Compare(firstEndDate, secondEndDate);

            if (startDateCompareResult != 0)
                return false;

            if (endateCompareResult != 0)
                return false;


            return isSame;
        }

        /// <summary>
        /// Tapping a saved filter toggles it: it selects it and deselects any other selected entry
        /// with a different ID, or, if it was already selected, deselects it and clears the
        /// app-wide filter. The controls are then reloaded from the new selection.
        /// </summary>
        void FilterSelected(SavedFilter selectedFilter)
        {
            if (selectedFilter != null)
            {
                // Index taken before the flags change, for the replacement at the end.
                int index = SavedFilters.IndexOf(selectedFilter);

                var previousSelectedFilter = SavedFilters.FirstOrDefault(x => x.FilterSelected);
                if (previousSelectedFilter != null && previousSelectedFilter.CampgroundFilter.ID != selectedFilter.CampgroundFilter.ID)
                {
                    previousSelectedFilter.FilterSelected = false;
                    // Writing the item back at its own index raises a Replace notice, which makes
                    // the bound list redraw the changed flag.
                    SavedFilters[SavedFilters.IndexOf(previousSelectedFilter)] = previousSelectedFilter;
                }

                selectedFilter.FilterSelected = !selectedFilter.FilterSelected;
                if (selectedFilter.FilterSelected)
                {
                    SelectedSavedFilter = selectedFilter;
                }
                else
                {
                    RenvedorApp.Current.CampgroundFilter = null;
                    SelectedSavedFilter = null;
                }

                // Runs after SelectedSavedFilter is updated because it reads that property to
                // decide what to load.
                LoadFilterAttributes();

                SavedFilters[index] = selectedFilter;
            }
        }

        /// <summary>
        /// Fills every list and toggle either from SelectedSavedFilter or to blank defaults; it is
        /// what first populates the page and what refreshes it after a saved-filter tap.
        /// </summary>
        public void LoadFilterAttributes()
        {
            // Saved filters with either date equal to this value are treated as having no date
            // range.
            var zeroTime = new DateTime(1900, 1, 1, 0, 0, 0);

            if (SelectedSavedFilter != null)
            {
                LoadAccommodationsAsync(SelectedSavedFilter.CampgroundFilter);
                LoadAmenitiesAsync(SelectedSavedFilter.CampgroundFilter);
                LoadSegmentationsAsync(SelectedSavedFilter.CampgroundFilter);
                if (SelectedSavedFilter?.CampgroundFilter != null)
                {
                    // The flags are set before IsChooseDatesToggled; if the dates toggle then
                    // turns on, its setter switches both flags off again.
                    IsOpenNowToggled = SelectedSavedFilter.CampgroundFilter.OpenNow;
                    IsOpenAllYearToggled = SelectedSavedFilter.CampgroundFilter.OpenAllYear;
                    IsChooseDatesToggled = SelectedSavedFilter.CampgroundFilter.StartDate != zeroTime
                        && SelectedSavedFilter.CampgroundFilter.EndDate != zeroTime;

                    if (IsChooseDatesToggled)
                    {
                        // Season is set before the dates because its setter, through
                        // SetDatePicker, resets the start and end to the season's first two days;
                        // the saved dates written afterwards win. A blank saved season falls back
                        // to the current year as text.
                        CampgroundSeasonValue = !string.IsNullOrWhiteSpace(SelectedSavedFilter.CampgroundFilter.CampgroundSeason) ? SelectedSavedFilter.CampgroundFilter.CampgroundSeason : DateTime.Now.Year.ToString();
                        StartDatePicker = SelectedSavedFilter.CampgroundFilter.StartDate;
                        EndDatePicker = SelectedSavedFilter.CampgroundFilter.EndDate;
                    }
                }
            }
            else
            {
                // No selection: all lists unselected, all toggles off, season set to the current
                // year.
                LoadAccommodationsAsync();
                LoadAmenitiesAsync();
                LoadSegmentationsAsync();
                IsOpenNowToggled = false;
                IsOpenAllYearToggled = false;
                IsChooseDatesToggled = false;
                CampgroundSeasonValue = DateTime.Now.Year.ToString();
            }
        }

        /// <summary>
        /// Rebuilds the list from every available accommodation, marking one selected when the
        /// filter holds an entry with the same Name. A null filter or an empty or null list leaves
        /// all unselected.
        /// </summary>
        void LoadAccommodationsAsync(CampgroundFilter cFilter = null)
        {
            var accommodations = CampgroundFilterBLL.GetAvailableAccommodations();
            AccommodationFilters.Clear();
            if (cFilter?.Accommodations?.Count > 0)
            {
                foreach (var accommodation in accommodations)
                {
                    var selected = cFilter.Accommodations.Exists(x => x.Name == accommodation.Name);
                    AccommodationFilters.Add(new AccommodationFilter(accommodation, selected));
                }
            }
            else
            {
                foreach (var accommodation in accommodations)
                {
                    AccommodationFilters.Add(new AccommodationFilter(accommodation, false));
                }
            }
        }

        void LoadAmenitiesAsync(CampgroundFilter cFilter = null)
        {
            var amenities = CampgroundFilterBLL.GetAvailableAmenities();
            AmenityFilters.Clear();
            if (cFilter?.Amenities?.Count > 0)
            {
                foreach (var amenity in amenities)
                {
                    var selected = cFilter.Amenities.Exists(x => x.Name == amenity.Name);
                    AmenityFilters.Add(new AmenityFilter(amenity, selected));
                }
            }
            else
            {
                foreach (var amenity in amenities)
                {
                    AmenityFilters.Add(new AmenityFilter(amenity, false));
                }
            }
        }

        /// <summary>
        /// Same rebuild for segmentations, except SegmentationTypes.Standard is never listed, so it
        /// can never be chosen here.
        /// </summary>
        void LoadSegmentationsAsync(CampgroundFilter cFilter = null)
        {
            var segmentations = CampgroundFilterBLL.GetAvailableSegmentations();
            SegementationFilters.Clear();
            if (cFilter?.Segmentations?.Count > 0)
            {
                foreach (var segmentation in segmentations)
                {
                    if (segmentation != SegmentationTypes.Standard)
                    {
                        var selected = cFilter.Segmentations.Contains(segmentation);
                        SegementationFilters.Add(new SegmentationFilter(segmentation, selected));
                    }
                }
            }
            else
            {
                foreach (var segmentation in segmentations)
                {
                    if (segmentation != SegmentationTypes.Standard)
                    {
                        SegementationFilters.Add(new SegmentationFilter(segmentation, false));
                    }
                }
            }
        }

        /// <summary>
        /// Toggles the tapped amenity and writes it back at its index so the list redraws; an item
        /// not in the list (index -1) is ignored.
        /// </summary>
        void AmenityFilterSelected(AmenityFilter item)
        {
            var index = AmenityFilters.IndexOf(item);
            if (index >= 0)
            {
                item.AmenitySelected = !item.AmenitySelected;
                AmenityFilters[index] = item;
            }
        }

        /// <summary>
        /// Same toggle-and-replace step for segmentations, with unknown items ignored.
        /// </summary>
        void SegmentationFilterSelected(SegmentationFilter item)
        {
            var index = SegementationFilters.IndexOf(item);
            if (index >= 0)
            {
                item.SegmentationSelected = !item.SegmentationSelected;
                SegementationFilters[index] = item;
            }
        }

        /// <summary>
        /// Same toggle-and-replace step for accommodations, with unknown items ignored.
        /// </summary>
        void AccommodationFilterSelected(AccommodationFilter selectedAccommodationFilter)
        {
            var index = AccommodationFilters.IndexOf(selectedAccommodationFilter);
            if (index >= 0)
            {
                selectedAccommodationFilter.AccommodationSelected = !selectedAccommodationFilter.AccommodationSelected;
                AccommodationFilters[index] = selectedAccommodationFilter;
            }
        }

        /// <summary>
        /// Unselects every list item, writing each back so the list redraws, then turns off every
        /// toggle and resets the season to the current year.
        /// </summary>
        void ClearAllToggles()
        {
            for (int i = 0; i < AmenityFilters.Count; i++)
            {
                var amenityFilter = AmenityFilters[i];
                amenityFilter.AmenitySelected = false;
                AmenityFilters[i] = amenityFilter;
            }

            for (int i = 0; i < AccommodationFilters.Count; i++)
            {
                var accommodationFilter = AccommodationFilters[i];
                accommodationFilter.AccommodationSelected = false;
                AccommodationFilters[i] = accommodationFilter;
            }

            for (int i = 0; i < SegementationFilters.Count; i++)
            {
                var segmenetationFilter = SegementationFilters[i];
                segmenetationFilter.SegmentationSelected = false;
                SegementationFilters[i] = segmenetationFilter;
            }

            IsOpenAllYearToggled = false;
            IsOpenNowToggled = false;
            IsChooseDatesToggled = false;
            // Through the season setter this also moves the date pickers, but only when the
            // current year string is in CampgroundSeasons and differs from the current value.
            CampgroundSeasonValue = DateTime.Now.Year.ToString();
        }

        /// <summary>
        /// Reads the season at the given index as a year and fits the pickers to that year.
        /// Convert.ToInt32 throws on text that is not a number. Example: a season string parsed as
        /// year Y at index 1 gives limits of January 1 to December 31 of Y, a minimum end of
        /// January 2, a start of January 1 and an end of January 2.
        /// </summary>
        void SetDatePicker(int yearIndex)
        {
            var date = CampgroundSeasons[yearIndex];
            // Writes back the value the season setter has already stored, so that setter's
            // inequality check stops here.
            CampgroundSeasonValue = date;
            int year = Convert.ToInt32(date);
            var newMinDate = new DateTime(year, 1, 1);
            var newMaxDate = new DateTime(year, 12, 31);

            // Index 0 is handled as the current season: the earliest start is now and the earliest
            // end is a day later, instead of the start of the year.
            if (yearIndex == 0)
            {
                MinStartDatePickerValue = DateTime.Now;
                MinCloseDateTimePickerValue = DateTime.Now.AddDays(1);
                MaxStartDateTimePickerValue = newMaxDate;
                MaxCloseDateTimePickerValue = newMaxDate;
            }
            else
            {
                MaxStartDateTimePickerValue = newMaxDate;
                MaxCloseDateTimePickerValue = newMaxDate;
                MinStartDatePickerValue = newMinDate;
                MinCloseDateTimePickerValue = newMinDate.AddDays(1);
            }

            // Setting the start also sets MinCloseDateTimePickerValue to that start through its
            // setter, replacing the minimum end chosen above.
            StartDatePicker = newMinDate;
            EndDatePicker = newMinDate.AddDays(1);
        }
    }
}
