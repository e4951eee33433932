/*
 * Turns a signed-in user's rewards accounts into reservation view models and runs availability
 * searches. The three public reservation methods differ only in which list of each account they
 * pick, and each passes that selector to one shared helper. The helper flattens every account's
 * list and hands the result, with the stored device profile and campgrounds logic, to the
 * view-model factory. The availability search turns a saved search into a request, sends it
 * through a reservations API client, and turns the reply back into details.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Renvedor.MobileApplicationV3.ViewModels;
using Renvedor.MobileApplicationV3.Models.Factories;
using Renvedor.MobileApplicationV3.Models.Objects.SearchAvailability;

namespace Renvedor.MobileApplicationV3.Models
{
    public class ReservationsBLL
    {
        private DeviceProfile _deviceProfile;
        private CampgroundsBLL _campgroundsBLL;

        public ReservationsBLL(DeviceProfile deviceProfile, ContentProfile contentProfile, CampgroundsBLL campgroundsBLL)
        {
            _deviceProfile = deviceProfile;
            _campgroundsBLL = campgroundsBLL;
        }

        public Task<List<ReservationDetailsViewModel>> GetUpcomingReservationsViewModelAsync(User user)
        {
            return GetReservationsViewModelAsync(user, account => account.UpcomingReservations);
        }

        public Task<List<ReservationDetailsViewModel>> GetPastReservationsViewModelAsync(User user)
        {
            return GetReservationsViewModelAsync(user, account => account.RecentReservations);
        }

        public Task<List<ReservationDetailsViewModel>> GetCancelledReservationsViewModelAsync(User user)
        {
            return GetReservationsViewModelAsync(user, account => account.CancelledReservations);
        }

        private async Task<List<ReservationDetailsViewModel>> GetReservationsViewModelAsync(User user, Func<VkrAccount, List<ReservationDetail>> reservations)
        {
            // A null user, a null account list or a null per-account list all count as empty, so
            // the factory always gets a list; for example, two accounts with 2 and null upcoming
            // reservations give a list of 2.
            var reservationDetails = user?.RewardsAccounts?.SelectMany(x => reservations(x) ?? new List<ReservationDetail>()).ToList() ?? new List<ReservationDetail>();
            return await ReservationDetailsViewModelFactory.ConstructReservationDetailsViewModels(reservationDetails, _deviceProfile, _campgroundsBLL).ConfigureAwait(false);
        }

        public async Task<SearchAvailabilityDetails> GetSearchAvailabilityDetailsAsync(SearchAvailability searchAvailability)
        {
            // A new client is built for each search and points at the reservations base URL.
            var client = new ReservationsApiBLL(_deviceProfile, null, AppSettings.ReservationsBaseApiUrl);
            // SearchAvailabilityFactory shapes both the outgoing request and the returned details,
            // so the two conversions must change together.
            var response = await client.GetSearchAvailabilityResponseAsync(SearchAvailabilityFactory.ConstructSearchAvailabilityRequest(searchAvailability)).ConfigureAwait(false);
            return SearchAvailabilityFactory.ConstructSearchAvailabilityDetails(response);
        }
    }
}
