/*
 * Holds the state of a reservations screen with three tabs: an index selects which of the
 * upcoming, past and cancelled collections is visible, and a login flag selects the text shown
 * when a collection is empty. Each setter raises change notifications for the computed properties
 * that depend on it, so bindings to those read-only values refresh.
 */
using System.Collections.ObjectModel;
using Renvedor.MobileApplicationV3.Resx;

namespace Renvedor.MobileApplicationV3.ViewModels
{
    public class ReservationsTabViewModel : BaseViewModel
    {

        /// <summary>
        /// All three collections start empty rather than null, so bound lists have a source before
        /// any reservations are added.
        /// </summary>
        public ReservationsTabViewModel()
        {
            UpcomingReservations = new ObservableCollection<ReservationDetailsViewModel>();
            CancelledReservations = new ObservableCollection<ReservationDetailsViewModel>();
            PastReservations = new ObservableCollection<ReservationDetailsViewModel>();
        }

        private int _currentSelectedIndex;

        private bool _isUserLoggedIn;

        public int CurrentSelectedIndex
        {
            get { return _currentSelectedIndex; }
            set
            {
                // Setting the same index again raises nothing; a change re-notifies all three
                // visibility flags because they are computed from this index and have no setters
                // of their own.
                if (_currentSelectedIndex != value)
                {
                    _currentSelectedIndex = value;
                    OnPropertyChanged(nameof(CurrentSelectedIndex));
                    OnPropertyChanged(nameof(IsUpcomingCollectionVisible));
                    OnPropertyChanged(nameof(IsPastCollectionVisible));
                    OnPropertyChanged(nameof(IsCancelledCollectionVisible));
                }
            }
        }

        /// <summary>
        /// Index 0 is upcoming, 1 past and 2 cancelled; any other value, such as -1 or 3, leaves
        /// all three lists hidden.
        /// </summary>
        public bool IsUpcomingCollectionVisible => CurrentSelectedIndex == 0;
        public bool IsPastCollectionVisible => CurrentSelectedIndex == 1;
        public bool IsCancelledCollectionVisible => CurrentSelectedIndex == 2;

        public bool IsUserLoggedIn
        {
            get { return _isUserLoggedIn; }
            set
            {
                // The three empty messages read this flag, so they are re-notified here; while
                // logged out, all three return the same login message.
                if (value != _isUserLoggedIn)
                {
                    _isUserLoggedIn = value;
                    OnPropertyChanged(nameof(IsUserLoggedIn));
                    OnPropertyChanged(nameof(UpcomingCollectionEmptyMessage));
                    OnPropertyChanged(nameof(PastCollectionEmptyMessage));
                    OnPropertyChanged(nameof(CancelledCollectionEmptyMessage));
                }
            }
        }
        public string UpcomingCollectionEmptyMessage
        {
            get
            {
                // For example, with IsUserLoggedIn false this returns Reservation_Login_Message,
                // and once it is true, Reservations_Upcoming_No_Reservations_Found.
                if (!IsUserLoggedIn)
                {
                    return AppResources.Reservation_Login_Message;
                }
                return AppResources.Reservations_Upcoming_No_Reservations_Found;
            }
        }

        public string PastCollectionEmptyMessage
        {
            get
            {
                if (!IsUserLoggedIn)
                {
                    return AppResources.Reservation_Login_Message;
                }

                return AppResources.Reservations_Past_No_Reservations_Found;
            }
        }

        public string CancelledCollectionEmptyMessage
        {
            get
            {
                if (!IsUserLoggedIn)
                {
                    return AppResources.Reservation_Login_Message;
                }

                return AppResources.Reservations_Cancelled_No_Reservations_Found;
            }
        }
        public ObservableCollection<ReservationDetailsViewModel> UpcomingReservations { get; set; }
        public ObservableCollection<ReservationDetailsViewModel> CancelledReservations { get; set; }
        public ObservableCollection<ReservationDetailsViewModel> PastReservations { get; set; }

    }


}
