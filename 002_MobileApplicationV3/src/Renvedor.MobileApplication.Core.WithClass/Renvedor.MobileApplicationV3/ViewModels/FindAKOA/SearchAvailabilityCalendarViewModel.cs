/*
 * Backs a popup calendar for choosing check-in and check-out dates. Setting SelectedStartDate or
 * SelectedEndDate rewrites the matching display text. ButtonTapped later treats the placeholder
 * texts Check In and Check Out as the sign that a date is missing, then closes the popup.
 * ClearTapped returns both dates and texts to those placeholders. SearchDatesText combines the two
 * texts, or falls back to a generic label when either error flag is set.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Rg.Plugins.Popup.Extensions;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.ViewModels.FindAKOA
{
    public class SearchAvailabilityCalendarViewModel : BaseViewModel
    {
        /// <summary>
        /// A fixed culture, so dates always format as MM/dd/yyyy with slashes, whatever the device
        /// culture.
        /// </summary>
        private CultureInfo enUS = new CultureInfo("en-US");

        private CalendarState _currentCalendarState;
        private bool _isStartTap = true;
        private bool _hasCheckInDateError;
        private bool _hasCheckOutDateError;
        private DateTime? _selectedStartDate;
        private DateTime? _selectedEndDate;
        private string _checkOutDisplayText = "Check Out";
        private string _checkInDisplayText = "Check In";

        public IAsyncCommand ButtonTappedCommand { get; }
        public ICommand DayTappedCommand { get; }

        public ICommand ClearButtonTapped { get; }

        public SearchAvailabilityCalendarViewModel()
        {
            // The earliest selectable date is one day before now, and the latest is December 31 of
            // the year ten years after the current one.
            MinimumDate = DateTime.Now.AddDays(-1);
            MaximumDate = new DateTime(DateTime.Today.Year, 12, 31).AddYears(10);
            ShownDateTime = DateTime.Now.Date;

            ButtonTappedCommand = new AsyncCommand(() => ButtonTapped());

            ClearButtonTapped = new Command(() => ClearTapped());
        }

        public bool HasTappedDay { get; set; }

        /// <summary>
        /// IsStartTap and CurrentCalendarState raise PropertyChanged only when the value actually
        /// changes.
        /// </summary>
        public bool IsStartTap
        {
            get
            {
                return _isStartTap;
            }

            set
            {
                if (value == _isStartTap)
                    return;

                _isStartTap = value;
                OnPropertyChanged(nameof(IsStartTap));
            }
        }

        public CalendarState CurrentCalendarState
        {
            get
            {
                return _currentCalendarState;
            }

            set
            {
                if (value == _currentCalendarState)
                    return;

                _currentCalendarState = value;
                OnPropertyChanged(nameof(CurrentCalendarState));
            }
        }

        public DateTime ShownDateTime { get; set; }

        public DateTime MinimumDate { get; set; }
        public DateTime MaximumDate { get; set; }

        /// <summary>
        /// With a start date chosen and no end date, this reads as the start date, a dash and Check
        /// Out, unless an error flag is set.
        /// </summary>
        public string SearchDatesText => (HasCheckOutDateError || HasCheckInDateError) ? "Search Availability" : $"{CheckInDisplayText} - {CheckOutDisplayText}";

        public bool HasCheckInDateError
        {
            get { return _hasCheckInDateError; }
            // Raises PropertyChanged on every set, unlike HasCheckOutDateError, which skips
            // unchanged values.
            set
            {
                _hasCheckInDateError = value;
                OnPropertyChanged(nameof(HasCheckInDateError));
            }
        }

        public bool HasCheckOutDateError
        {
            get { return _hasCheckOutDateError; }
            set
            {
                if (value == _hasCheckOutDateError)
                    return;
                _hasCheckOutDateError = value;
                OnPropertyChanged(nameof(HasCheckOutDateError));
            }
        }

        public DateTime? SelectedStartDate
        {
            get
            {
                return _selectedStartDate;
            }

            set
            {
                _selectedStartDate = value;
                // A null date restores the Check In placeholder that ButtonTapped uses to detect a
                // missing check-in.
                CheckInDisplayText = value is null ? "Check In" : value?.ToString("MM/dd/yyyy", enUS);
                OnPropertyChanged(nameof(SelectedStartDate));
            }
        }

        public DateTime? SelectedEndDate
        {
            get
            {
                return _selectedEndDate;
            }

            set
            {
                _selectedEndDate = value;
                // A null date restores the Check Out placeholder.
                CheckOutDisplayText = value is null ? "Check Out" : value?.ToString("MM/dd/yyyy", enUS);
                OnPropertyChanged(nameof(SelectedEndDate));
            }
        }

        public string CheckOutDisplayText
        {
            get => _checkOutDisplayText;
            set
            {
                _checkOutDisplayText = value;
                OnPropertyChanged(nameof(CheckOutDisplayText));
            }
        }

        public string CheckInDisplayText
        {
            get => _checkInDisplayText;
            set
            {
                _checkInDisplayText = value;
                OnPropertyChanged(nameof(CheckInDisplayText));
            }
        }

        /// <summary>
        /// Errors are derived by comparing the display texts with the placeholders, so any change
        /// to those strings must be made here, in the setters and in ClearTapped together; the
        /// popup is then popped from the flyout Detail stack.
        /// </summary>
        private async System.Threading.Tasks.Task ButtonTapped()
        {
            HasCheckOutDateError = CheckOutDisplayText.Equals("Check Out");
            HasCheckInDateError = CheckInDisplayText.Equals("Check In");

            await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PopPopupAsync();
        }

        private bool IsBusyClearing { get; set; }

        private void ClearTapped()
        {
            // Guards against re-entry while clearing; the flag is reset at the end.
            if (IsBusyClearing)
                return;

            IsBusyClearing = true;
            // Clearing the dates already resets both texts through their setters; the error flags
            // are left untouched.
            SelectedStartDate = null;
            SelectedEndDate = null;
            CheckInDisplayText = "Check In";
            CheckOutDisplayText = "Check Out";
            IsBusyClearing = false;
        }

        public enum CalendarState
        {
            Start,
            End,
            Reset
        }
    }
}
