/*
 * View model behind the search-availability filter form: it holds guest counts, equipment type and
 * length, distance, site-type toggles and check-in/out dates, and exposes commands the view binds
 * to. Dates are picked in a calendar popup that shares this object's Calendar instance, and the
 * literal texts "Check In" and "Check Out" mean that no date has been chosen. Applying
 * re-validates every field, shows a short alert for the first error found, builds a
 * SearchAvailability model from this object, saves it through PreferencesBLL and pops the detail
 * page. Clearing resets the fields, deletes the saved filter and also pops the page.
 */
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Models.Factories;
using Renvedor.MobileApplicationV3.Resx;
using Renvedor.MobileApplicationV3.ViewModels.FindAKOA;
using Renvedor.MobileApplicationV3.Views.FindRenvedor;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.ViewModels
{
    public class SearchAvailabilityFilterViewModel : BaseViewModel
    {
        CultureInfo enUS = new CultureInfo("en-US");

        /// <summary>
        /// While true, EquipmentFocused returns early, so focusing the length entry does not move
        /// the selection.
        /// </summary>
        public bool isFirstLoad = true;
        public SearchAvailabilityFilterViewModel()
        {
            // The popup opened by CheckInCalendarTapped edits this same Calendar instance, so
            // dates chosen there are read back through it.
            Calendar = new SearchAvailabilityCalendarViewModel();
            Children = new ObservableCollection<ChildrenViewModel>();
            AdultsTappedCommand = new Command<string>(AdultsTapped);
            KidsTappedCommand = new Command<string>(KidsTapped);
            EquipmentSelectedCommand = new Command<string>(EquipmentSelected);
            ApplySearchAvailabilityCommand = new AsyncCommand(ApplySearchAvailability);
            DistanceSelectedCommand = new Command<int>(DistanceSelected);
            ClearSearchAvailabilityCommand = new AsyncCommand(ClearSearchAvailability, allowsMultipleExecutions: true);
            CheckInCalendarTappedCommand = new AsyncCommand(CheckInCalendarTapped);
            EquipmentTextChangedCommand = new Command<int>(EquipmentTextChanged);
            EquipmentLengthFocusedCommand = new Command(EquipmentFocused);
        }

        // This helps us maintain the last saved value when focusing on the entry
        bool IsEquipmentLengthEntryBusy { get; set; }
        /// <summary>
        /// Selects the whole current text by putting the cursor at 0 and the selection length at
        /// the text length, so typing replaces the saved value; for "32" the selection length is 2.
        /// The change is queued on the main thread and runs after this method returns.
        /// </summary>
        void EquipmentFocused()
        {
            if (IsEquipmentLengthEntryBusy)
                return;

            if (isFirstLoad)
                return;
                
            IsEquipmentLengthEntryBusy = true;
            MainThread.BeginInvokeOnMainThread(() =>
            {
                CursorPosition = 0;
                EquipmentSelectedLength = EquipmentLength.Count();
            });
            IsEquipmentLengthEntryBusy = false;
        }

        public int CursorPosition { get; set; }
        int _equipmentSelectedLength;
        public int EquipmentSelectedLength
        {
            get => _equipmentSelectedLength;
            set
            {
                _equipmentSelectedLength = value;
                OnPropertyChanged(nameof(EquipmentSelectedLength));
            }
        }

        public bool IsEquipmentLengthVisible => ToggleEquipmentLengthVisible(EquipmentType);
        /// <summary>
        /// Case-insensitive, because the type is lowered first: "Trailer" gives true, while "Tent"
        /// or the empty string gives false. EquipmentType never holds null, because its setter
        /// turns null into the empty string.
        /// </summary>
        public bool ToggleEquipmentLengthVisible(string equipmentType)
        {
            equipmentType = equipmentType.ToLower();
            switch (equipmentType)
            {
                case "automobile": break;
                case "bike/motorcycle": break;
                case "other": break;
                case "tent": break;
                case "":
                    break;
                default:
                    return true;
            }

            return false;
        }

        bool IsEquipmentTextChangedBusy;
        /// <summary>
        /// The busy flag is set on the first call and is not cleared here, so only that first call
        /// can act; any positive argument replaces the text with "0".
        /// </summary>
        void EquipmentTextChanged(int equipmentLength)
        {
            if (IsEquipmentTextChangedBusy)
                return;

            IsEquipmentTextChangedBusy = true;
            if(equipmentLength > 0)
            {
                EquipmentLength = "0";
            }
        }


        /// <summary>
        /// Dates count as valid only when both calendar display texts differ from their
        /// placeholders.
        /// </summary>
        public bool ValidSearchAvailabilityDates => Calendar.CheckOutDisplayText != "Check Out" && Calendar.CheckInDisplayText != "Check In";
        string _searchAvailabilityCheckOutText = "Check Out";
        public string SearchAvailabilityCheckOutText
        {
            get => _searchAvailabilityCheckOutText;
            set
            {
                if (!value.Equals(_searchAvailabilityCheckOutText))
                {
                    _searchAvailabilityCheckOutText = value;
                    // Setting the placeholder back marks the calendar as missing a check-out date.
                    Calendar.HasCheckOutDateError = value.Equals("Check Out");
                    OnPropertyChanged(nameof(SearchAvailabilityCheckOutText));
                    OnPropertyChanged(nameof(ValidSearchAvailabilityDates));
                }
            }
        }

        string _searchAvailabilityCheckInText = "Check In";
        public string SearchAvailabilityCheckInText
        {
            get => _searchAvailabilityCheckInText;
            set
            {
                if (!value.Equals(_searchAvailabilityCheckInText))
                {
                    _searchAvailabilityCheckInText = value;
                    // Setting the placeholder back marks the calendar as missing a check-in date.
                    Calendar.HasCheckInDateError = value.Equals("Check In");
                    OnPropertyChanged(nameof(SearchAvailabilityCheckInText));
                    OnPropertyChanged(nameof(ValidSearchAvailabilityDates));
                }
            }
        }

        bool _hasEquipmentError;
        public bool HasEquipmentError
        {
            get => _hasEquipmentError;
            set
            {
                if (value != _hasEquipmentError)
                {
                    _hasEquipmentError = value;
                    OnPropertyChanged(nameof(HasEquipmentError));
                }
            }
        }

        bool _hasEquipmentLengthError;
        public bool HasEquipmentLengthError
        {
            get => _hasEquipmentLengthError;
            set
            {
                if (value != _hasEquipmentLengthError)
                {
                    _hasEquipmentLengthError = value;
                    OnPropertyChanged(nameof(HasEquipmentLengthError));
                }
            }
        }

        string _equipmentLength = "";
        public string EquipmentLength
        {
            get => _equipmentLength;
            set
            {
                if (_equipmentLength != value)
                {
                    _equipmentLength = value;
                    if (IsEquipmentLengthVisible)
                    {
                        // The length is rechecked only while the entry is shown: "" , "abc" and
                        // "0" all set the error, and "25" clears it.
                        HasEquipmentLengthError = string.IsNullOrEmpty(value) || !int.TryParse(value, out int length) || length == 0;
                    }

                    OnPropertyChanged(nameof(EquipmentLength));
                }
            }
        }

        public bool HasSlideouts { get; set; }
        public bool HasPets { get; set; }

        /// <summary>
        /// All three site types start selected, and Apply turns them all back on if none is
        /// selected.
        /// </summary>
        public bool HasCabinLodging { get; set; } = true;
        public bool HasTentSite { get; set; } = true;
        public bool HasRvSites { get; set; } = true;

        public bool IsChildrenPaneVisible => ChildrenCount > 0;

        int _adultsCount = 1;
        public int AdultsCount
        {
            get => _adultsCount;
            set
            {
                if (value != _adultsCount)
                {
                    _adultsCount = value;
                    OnPropertyChanged(nameof(AdultsCount));
                }
            }
        }

        int _childrenCount = 0;
        public int ChildrenCount
        {
            get => _childrenCount;
            set
            {
                if (value != _childrenCount)
                {
                    _childrenCount = value;
                    OnPropertyChanged(nameof(ChildrenCount));
                    OnPropertyChanged(nameof(IsChildrenPaneVisible));
                }
            }
        }

        /// <summary>
        /// Any string other than "plus" counts as minus, and the adult count never drops below 1.
        /// </summary>
        void AdultsTapped(string type)
        {
            if (type.Equals("plus"))
                AdultsCount++;
            else if (AdultsCount != 1)
                AdultsCount--;
        }

        /// <summary>
        /// Keeps Children in step with ChildrenCount. Plus raises the count first, so the new item
        /// gets its 1-based position; minus lowers it first, so the count is the last index. With 3
        /// children, minus sets the count to 2 and RemoveAt(2) removes the third item.
        /// </summary>
        void KidsTapped(string type)
        {
            if (type.Equals("plus"))
            {
                ChildrenCount++;
                Children.Add(new ChildrenViewModel(ChildrenCount));
            }
            else if (ChildrenCount != 0)
            {
                ChildrenCount--;
                Children.RemoveAt(ChildrenCount);
            }
        }

        string _equipmentType = string.Empty;
        public string EquipmentType
        {
            get => _equipmentType;
            set
            {
                // Null becomes empty without touching HasEquipmentError, while an empty or
                // whitespace value sets the error. The change event is raised even when the value
                // is unchanged.
                if (value is null)
                {
                    _equipmentType = string.Empty;
                }
                else if (!_equipmentType.Equals(value))
                {
                    HasEquipmentError = string.IsNullOrWhiteSpace(value);
                    _equipmentType = value;
                }

                OnPropertyChanged(nameof(EquipmentType));
            }
        }

        public ICommand AdultsTappedCommand { get; }
        public ICommand KidsTappedCommand { get; }
        public ICommand EquipmentSelectedCommand { get; }

        public ObservableCollection<ChildrenViewModel> Children { get; set; }

        public IAsyncCommand ApplySearchAvailabilityCommand { get; }

        public ICommand DistanceSelectedCommand { get; }
        public ICommand ClearSearchAvailabilityCommand { get; }
        public IAsyncCommand CheckInCalendarTappedCommand { get; }
        public ICommand EquipmentTextChangedCommand { get; }
        public ICommand EquipmentLengthFocusedCommand { get; }
        
        void EquipmentSelected(string equipmentType)
        {
            EquipmentType = equipmentType;
            // IsEquipmentLengthVisible is computed from EquipmentType, whose setter does not
            // announce it, so it is raised here.
            OnPropertyChanged(nameof(IsEquipmentLengthVisible));

        }

        /// <summary>
        /// A public field, so changes raise no property notification.
        /// </summary>
        public int Distance = 250;

        void DistanceSelected(int distanceType) => Distance = distanceType;

        public bool HasTappedCheckIn = false;
        async Task CheckInCalendarTapped()
        {
            // The cast throws if the main page is not a FlyoutPage.
            await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushPopupAsync(new SearchAvailabilityCalendarPopup(Calendar));
        }

        public SearchAvailabilityCalendarViewModel Calendar { get; set; }

        public string SearchAvailabilityButtonText
        {
            get
            {
                // Shows the calendar's date summary only when none of the four error flags is set;
                // otherwise it falls back to the fixed label.
                return !HasEquipmentError && !HasEquipmentLengthError && !Calendar.HasCheckInDateError && !Calendar.HasCheckOutDateError
                    ? Calendar.SearchDatesText
                    : "Search Availability";
            }
        }


        public bool HasChanged;
        bool _isCleared = true;
        public bool IsCleared
        {
            get => _isCleared;
            set
            {
                if (_isCleared != value)
                {
                    _isCleared = value;
                    OnPropertyChanged(nameof(IsCleared));
                }
            }
        }

        #region API

        public async Task ClearSearchAvailability()
        {
            // These placeholder texts set both calendar date errors through the setters, so the
            // errors are cleared again further down.
            SearchAvailabilityCheckInText = "Check In";
            SearchAvailabilityCheckOutText = "Check Out";
            // With the previous equipment type still in place, "0" may set the length error, which
            // is reset below.
            EquipmentLength = "0";
            Distance = 0;
            HasPets = true;
            HasSlideouts = false;
            HasRvSites = true;
            HasTentSite = true;
            HasEquipmentLengthError = false;
            Calendar.HasCheckInDateError = false;
            Calendar.HasCheckOutDateError = false;
            HasTappedCheckIn = false;
            // The empty type sets HasEquipmentError through the setter, so it must be followed by
            // the reset on the next line.
            EquipmentType = string.Empty;
            HasEquipmentError = false;
            AdultsCount = 1;
            ChildrenCount = 0;
            // Clearing after the count reaches zero keeps Children and ChildrenCount in step.
            Children.Clear();
            // A fresh calendar drops the chosen dates, and later popups edit this new instance.
            // Calendar's setter raises no notification.
            Calendar = new SearchAvailabilityCalendarViewModel();
            IsCleared = true;
            HasChanged = true;
            PreferencesBLL bll = new PreferencesBLL(RenvedorApp.Current.GetContentProfile());
            // Removes the filter stored for the current profile.
            await bll.DeleteSearchAvailabilityFilter();
            // The pop is queued and not awaited, so this task completes before the page closes.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PopAsync();
            });
        }

        async Task ApplySearchAvailability()
        {
            // Every error is recomputed from the current state instead of relying on flags set
            // while editing.
            HasEquipmentError = string.IsNullOrWhiteSpace(EquipmentType);
            Calendar.HasCheckOutDateError = Calendar.CheckOutDisplayText.Equals("Check Out");
            Calendar.HasCheckInDateError = Calendar.CheckInDisplayText.Equals("Check In");
            // When the length entry is hidden, the length is forced to "0" and cannot set an
            // error.
            EquipmentLength = IsEquipmentLengthVisible ? EquipmentLength : "0";
            HasEquipmentLengthError = IsEquipmentLengthVisible ? string.IsNullOrEmpty(EquipmentLength) || !int.TryParse(EquipmentLength, out int length) || length == 0 : false;

            // Checks run in a fixed order: dates, then equipment type, then length. Only the first
            // failure raises an alert, and it returns before anything is saved.
            if (Calendar.HasCheckInDateError || Calendar.HasCheckOutDateError)
            {
                RenvedorApp.Current.MessageManager.ShortAlert(AppResources.Search_Availability_CalendarDate_Error);
                return;
            }
            if (HasEquipmentError)
            {
                RenvedorApp.Current.MessageManager.ShortAlert(AppResources.Search_Availability_EquipmentType_Error);
                return;
            }
            if (HasEquipmentLengthError)
            {
                RenvedorApp.Current.MessageManager.ShortAlert(AppResources.Search_Availability_EquipmentLength_Error);
                return;
            }
            // Having no site type selected is treated as having all of them selected.
            if(!HasCabinLodging
                && !HasRvSites
                && !HasTentSite)
            {
                HasRvSites = true;
                HasCabinLodging = true;
                HasTentSite = true;
            }

            IsCleared = false;
            HasChanged = true;
            PreferencesBLL bll = new PreferencesBLL(RenvedorApp.Current.GetContentProfile());
            // The factory reads this view model, so all the corrections above must happen before
            // this line.
            Models.SearchAvailability searchAvailability = SearchAvailabilityFactory.ConstructSearchAvailability(this);
            await bll.AddSearchAvailabilityFilter(searchAvailability);

            // As in ClearSearchAvailability, the pop is queued on the main thread and is not
            // awaited.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PopAsync();
            });
        }

        #endregion
    }
}
