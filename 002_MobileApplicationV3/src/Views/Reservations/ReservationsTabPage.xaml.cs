/*
 * Shows the signed-in user's reservations in three lists (upcoming, past and cancelled) that live
 * on one view model, which is the page's binding context. Each time the page appears, it gets the
 * user and sign-in state from the app and sets the view model's login flag. When signed in, it
 * fetches the three lists through a reservations business object built on a campgrounds one. Each
 * list is then reconciled with what the view model already holds, by ReservationID, so entries
 * that are still present keep their position. The tab strip's selection event writes the chosen
 * index into the same view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.ViewModels;
using Renvedor.MobileApplicationV3.Views.ContentViews;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Reservations
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReservationsTabPage : ContentPage
    {
        /// <summary>
        /// The profiles are read once in the constructor and reused on every appearance to build
        /// the business objects.
        /// </summary>
        private DeviceProfile _deviceProfile;
        private ContentProfile _contentProfile;
        /// <summary>
        /// Created once per page instance, so its collections survive between appearances and can
        /// be diffed instead of rebuilt.
        /// </summary>
        private ReservationsTabViewModel _reservationsTabViewModel;
        
        public ReservationsTabPage()
		{
            // The profiles are fetched before InitializeComponent, so they are ready before any
            // XAML-driven handler can run.
            _deviceProfile = RenvedorApp.Current.GetDeviceProfile();
            _contentProfile = RenvedorApp.Current.GetContentProfile();

            _reservationsTabViewModel = new ReservationsTabViewModel();

            InitializeComponent();
        }

        /// <summary>
        /// The method is async void, so the lifecycle does not wait for it: base.OnAppearing only
        /// runs after every fetch below has finished.
        /// </summary>
        protected override async void OnAppearing()
        {
            User user = await RenvedorApp.Current.GetUser(_deviceProfile, _contentProfile);
            bool isAuthenticated = await RenvedorApp.Current.IsAuthenticated(_deviceProfile, _contentProfile);

            // The flag and binding context are set after both awaits, so bindings see the current
            // sign-in state before any list is touched.
            _reservationsTabViewModel.IsUserLoggedIn = isAuthenticated;
            BindingContext = _reservationsTabViewModel;

            if (isAuthenticated)
            {
                CampgroundsBLL campgroundsBLL = new CampgroundsBLL(_contentProfile);
                
                ReservationsBLL reservationBLL = new ReservationsBLL(_deviceProfile, _contentProfile, campgroundsBLL);
                // The three fetches run one after another, each finishing before the next starts,
                // and all of them complete before any collection changes.
                List<ReservationDetailsViewModel> upcoming = await reservationBLL.GetUpcomingReservationsViewModelAsync(user);
                List<ReservationDetailsViewModel> cancelled = await reservationBLL.GetCancelledReservationsViewModelAsync(user);
                List<ReservationDetailsViewModel> past = await reservationBLL.GetPastReservationsViewModelAsync(user);

                // Let's do Upcoming Reservations
                if (!_reservationsTabViewModel.UpcomingReservations.Any() && upcoming.Any())
                {
                    // When nothing is held yet, the whole fetched list is appended in its returned
                    // order.
                    foreach (ReservationDetailsViewModel detailsViewModel in upcoming)
                    {
                        _reservationsTabViewModel.UpcomingReservations.Add(detailsViewModel);
                    }
                }
                else
                {
                    // Both sides are materialized with ToList before anything changes, so the
                    // queued work below uses a fixed snapshot. For example, if the held IDs are
                    // {1,2,3} and the fetched IDs are {2,3,4}, then 1 is removed and 4 is added.
                    List<ReservationDetailsViewModel> removeUpcomingReservations = _reservationsTabViewModel.UpcomingReservations.Where(x => upcoming.Any(y => y.ReservationID.Equals(x.ReservationID)) == false).ToList();
                    List<ReservationDetailsViewModel> newUpcomingItems = upcoming.Where(x => _reservationsTabViewModel.UpcomingReservations.Any(y => y.ReservationID.Equals(x.ReservationID)) == false).ToList();

                    // If nothing is held and nothing is fetched, both diff lists are empty and
                    // nothing is queued. If items are held but the fetch is empty, every held item
                    // is removed.
                    if (removeUpcomingReservations.Any())
                    {
                        // Changes to the bound collections are queued onto the UI thread, with
                        // removals queued before additions.
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            for(int i = 0; i < removeUpcomingReservations.Count(); i++)
                            {
                                // The removal targets are the items taken from the collection
                                // itself, so Remove finds them by the item rather than by
                                // ReservationID.
                                _reservationsTabViewModel.UpcomingReservations.Remove(removeUpcomingReservations[i]);
                            }
                        });
                    }

                    if (newUpcomingItems.Any())
                    {
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            for (int i = 0; i < newUpcomingItems.Count(); i++)
                            {
                                _reservationsTabViewModel.UpcomingReservations.Add(newUpcomingItems[i]);
                            }
                        });
                    }
                }

                // Now do Past Reservations
                if (!_reservationsTabViewModel.PastReservations.Any() && past.Any())
                {
                    // Unlike the upcoming case, the first fill of past reservations is queued onto
                    // the UI thread.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        foreach (ReservationDetailsViewModel detailsViewModel in past)
                        {
                            _reservationsTabViewModel.PastReservations.Add(detailsViewModel);
                        }
                    });
                }
                else
                {
                    // Same ID-based diff as for upcoming reservations, applied to past
                    // reservations.
                    List<ReservationDetailsViewModel> removePastReservations = _reservationsTabViewModel.PastReservations.Where(x => past.Any(y => y.ReservationID.Equals(x.ReservationID)) == false).ToList();
                    List<ReservationDetailsViewModel> newPastItems = past.Where(x => _reservationsTabViewModel.PastReservations.Any(y => y.ReservationID.Equals(x.ReservationID)) == false).ToList();

                    if (removePastReservations.Any())
                    {
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            for (int i = 0; i < removePastReservations.Count(); i++)
                            {
                                _reservationsTabViewModel.PastReservations.Remove(removePastReservations[i]);
                            }
                        });
                    }

                    if (newPastItems.Any())
                    {
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            for (int i = 0; i < newPastItems.Count(); i++)
                            {
                                _reservationsTabViewModel.PastReservations.Add(newPastItems[i]);
                            }
                        });
                    }
                }

                // Finally do Cancelled Reservations
                if (!_reservationsTabViewModel.CancelledReservations.Any() && cancelled.Any())
                {
                    // The first fill of cancelled reservations also goes through the UI thread.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        foreach (ReservationDetailsViewModel detailsViewModel in cancelled)
                        {
                            _reservationsTabViewModel.CancelledReservations.Add(detailsViewModel);
                        }
                    });
                }
                else
                {
                    // Items held but no longer returned as cancelled are dropped, and newly
                    // cancelled IDs are appended after the existing ones.
                    List<ReservationDetailsViewModel> removeCancelledReservations = _reservationsTabViewModel.CancelledReservations.Where(x => cancelled.Any(y => y.ReservationID.Equals(x.ReservationID)) == false).ToList();
                    List<ReservationDetailsViewModel> newCancelledItems = cancelled.Where(x => _reservationsTabViewModel.CancelledReservations.Any(y => y.ReservationID.Equals(x.ReservationID)) == false).ToList();

                    if (removeCancelledReservations.Any())
                    {
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            for (int i = 0; i < removeCancelledReservations.Count(); i++)
                            {
                                _reservationsTabViewModel.CancelledReservations.Remove(removeCancelledReservations[i]);
                            }
                        });
                    }

                    if (newCancelledItems.Any())
                    {
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            for (int i = 0; i < newCancelledItems.Count(); i++)
                            {
                                _reservationsTabViewModel.CancelledReservations.Add(newCancelledItems[i]);
                            }
                        });
                    }
                }
            }

            // Runs last, after all the fetches, whatever the sign-in state was.
            base.OnAppearing();
        }

        private void TabHostView_OnSelectedTabIndexChanged(object sender, SelectedPositionChangedEventArgs e)
        {
            // The selected position is cast to int and kept on the view model next to the three
            // lists it serves.
            _reservationsTabViewModel.CurrentSelectedIndex = (int)e.SelectedPosition;
        }
    }
}
