/*
 * Holds a reservations list and an error message as a plain container, with no change
 * notification.
 */
using System.Collections.ObjectModel;

namespace Renvedor.MobileApplicationV3.ViewModels
{
    public class ReservationsViewModel
    {
        public string ErrorMessage { get; set; }
        public ObservableCollection<ReservationDetailsViewModel> Reservations { get; set; }

        public ReservationsViewModel()
        {

        }
    }
}
