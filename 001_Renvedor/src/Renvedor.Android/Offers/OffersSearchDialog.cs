/*
 * Shows a dialog where the user picks a search term, location, category, distance and offer type,
 * then raises SearchEntered with those choices. OnCreateView builds the form, choosing a mile or
 * kilometre distance list from the user's preferences, and pre-fills it from
 * App.Current.OfferMerchantFilter. The three spinners' ItemSelected handlers copy each choice into
 * private fields, which the Search button reads when it builds the event arguments. Search
 * disables its button, then on a background thread logs an analytics hit, shows the progress bar,
 * raises the event, dismisses the dialog and restores the controls.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Util;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Graphics;
using Android.Locations;
using Android.Support.V4.Widget;

using Renvedor.Mobile.Helpers;
using Renvedor.Mobile.Models;

using Java.Lang;
using System.Threading;
using Android.Gms.Analytics;
using Renvedor.AndroidApp;
using Renvedor.Mobile.AL.Factories;
using Renvedor.Mobile.AL.Campground;

namespace Renvedor.Mobile.AL.Offers
{
    /// <summary>
    /// Carries one search request to SearchEntered subscribers; the dialog fills every field except
    /// Latitude and Longitude, which stay 0.
    /// </summary>
    public class SearchEnteredEventArgs : EventArgs
    {
        public string SearchTerm;
        public string SearchLocation;
        public string Category;
        public int Distance;
        public string OfferType;
        public double Latitude;
        public double Longitude;
    }
    public class OffersSearchDialog : RenvedorDialog
    {
        /// <summary>
        /// Starting with an empty delegate means the event can be raised without a null check, even
        /// when nothing has subscribed.
        /// </summary>
        public event EventHandler<SearchEnteredEventArgs> SearchEntered = delegate { };

        private View _vView;
        private string _sSelectedCategory = "";
        /// <summary>
        /// Starts at 25, the smallest distance the sort-by handler recognises, so a search made
        /// before any distance callback still sends a usable radius.
        /// </summary>
        private int _iSelectedSortByDistance = 25;
        private string _sSelectedOfferType = "";

        public override void OnSaveInstanceState(Bundle bOutState)
        {
            base.OnSaveInstanceState(bOutState);
        }

        public override void OnCreate(Bundle bSavedInstanceState)
        {
            base.OnCreate(bSavedInstanceState);
            // Keeps this fragment instance, including the selected-value fields, across
            // configuration changes such as rotation.
            RetainInstance = true;
        }

        public override void OnDestroyView()
        {
            if (Dialog != null)
            {
                // A retained dialog fragment would otherwise have its dialog dismissed when the
                // view is destroyed during a configuration change; clearing the dismiss message
                // prevents that.
                if (RetainInstance)
                {
                    Dialog.SetDismissMessage(null);
                }
            }
            base.OnDestroyView();
        }

        public override void OnStart()
        {
            if (Dialog != null)
            {
                Dialog.SetTitle(Resource.String.SearchOffers);
            }
            base.OnStart();
        }
        public override Android.App.Dialog OnCreateDialog(Bundle bSavedInstanceState)
        {
            return base.OnCreateDialog(bSavedInstanceState);
        }

        public override View OnCreateView(LayoutInflater iInflater, ViewGroup vgContainer, Bundle bSavedInstanceState)
        {
            _vView = iInflater.Inflate(Resource.Layout.offers_search_layout, vgContainer, true);
            AnalyticsScreenName = "Search Offers";

            // Distance defaults to miles and switches to kilometres only when preferences are
            // available and the unit is Metric; the choice decides which label array the sort-by
            // spinner shows.
            var cpProfile = new ContentProfileFactory().Construct();
            var dtDistanceType = DistanceType.Miles;
            if (cpProfile.IsPreferencesAvailable)
            {
                App.Current.Preferences.UpdateContentProfile(cpProfile);
                var upPreferences = App.Current.Preferences.GetUserPreferences();
                if (upPreferences.Unit == UserPreference.Units.Metric)
                {
                    dtDistanceType = DistanceType.Kilometers;
                }
            }

            var spCategorySpinner = _vView.FindViewById<Spinner>(Resource.Id.spOfferTypeSpinner);
            // Handlers are attached before adapters and pre-selection, so the SetSelection calls
            // below feed the restored values back into the selection fields.
            spCategorySpinner.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(SCategorySpinner_ItemSelected);
            var faCategoryAdapter = ArrayAdapter.CreateFromResource(
                    Activity, Resource.Array.OfferCategorySpinner_arrays, Android.Resource.Layout.SimpleSpinnerItem);
            faCategoryAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            spCategorySpinner.Adapter = faCategoryAdapter;

            var spSortBySpinner = _vView.FindViewById<Spinner>(Resource.Id.spActivityTypeSpinner);
            spSortBySpinner.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(SSortBySpinner_ItemSelected);
            ArrayAdapter faSortByAdapter = null;

            if (dtDistanceType == DistanceType.Miles)
            {
                faSortByAdapter = ArrayAdapter.CreateFromResource(Activity, Resource.Array.OffersSortBy_arrays, Android.Resource.Layout.SimpleSpinnerItem);
            }
            else
            {
                faSortByAdapter = ArrayAdapter.CreateFromResource(Activity, Resource.Array.OffersSortByKilometer_arrays, Android.Resource.Layout.SimpleSpinnerItem);
            }

            faSortByAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            spSortBySpinner.Adapter = faSortByAdapter;

            var spOfferTypeSpinner = _vView.FindViewById<Spinner>(Resource.Id.spTypeSpinner);
            spOfferTypeSpinner.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(SOfferTypeSpinner_ItemSelected);
            var faOfferTypeAdapater = ArrayAdapter.CreateFromResource(Activity, Resource.Array.OfferTypeSpinner_arrays, Android.Resource.Layout.SimpleSpinnerItem);
            faOfferTypeAdapater.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            spOfferTypeSpinner.Adapter = faOfferTypeAdapater;


            // Restores the last used filter into the form; blank strings and a zero distance leave
            // the control at its default.
            if (App.Current.OfferMerchantFilter != null)
            {
                var etSearchTerm = _vView.FindViewById<EditText>(Resource.Id.etSearchTerm);
                var etSearchLocation = _vView.FindViewById<EditText>(Resource.Id.etSearchLocation);

                if (!string.IsNullOrWhiteSpace(App.Current.OfferMerchantFilter.SearchTerm))
                {
                    etSearchTerm.Text = App.Current.OfferMerchantFilter.SearchTerm;
                }

                if (!string.IsNullOrWhiteSpace(App.Current.OfferMerchantFilter.SearchLocation))
                {
                    etSearchLocation.Text = App.Current.OfferMerchantFilter.SearchLocation;
                }

                if (!string.IsNullOrWhiteSpace(App.Current.OfferMerchantFilter.Category))
                {
                    // The stored category must equal an entry's text exactly to be found;
                    // ArrayAdapter.GetPosition returns -1 for text it doesn't contain.
                    var spinnerPosition = faCategoryAdapter.GetPosition(App.Current.OfferMerchantFilter.Category);
                    spCategorySpinner.SetSelection(spinnerPosition);
                }

                if (App.Current.OfferMerchantFilter.Distance != 0)
                {
                    if (dtDistanceType == DistanceType.Miles)
                    {
                        // Rebuilds the label text from the number, so a stored Distance of 50
                        // looks up "Distance 50 Miles"; the array entries must use this exact
                        // wording.
                        int spinnerPosition = faSortByAdapter.GetPosition("Distance " + App.Current.OfferMerchantFilter.Distance + " Miles");
                        spSortBySpinner.SetSelection(spinnerPosition);
                    }
                    else
                    {
                        int spinnerPosition = faSortByAdapter.GetPosition("Distance " + App.Current.OfferMerchantFilter.Distance + " Kilometers");
                        spSortBySpinner.SetSelection(spinnerPosition);                    
                    }

                }
                if (!string.IsNullOrWhiteSpace(App.Current.OfferMerchantFilter.OfferType))
                {
                    var spinnerPosition = faOfferTypeAdapater.GetPosition(App.Current.OfferMerchantFilter.OfferType);
                    spOfferTypeSpinner.SetSelection(spinnerPosition);
                }
            }

            var btnCancel = _vView.FindViewById<Button>(Resource.Id.btnCancel);
            // Logs the cancel tap to analytics, then closes the dialog without raising
            // SearchEntered.
            btnCancel.Click += (a, c) =>
            {
                // AnalyticsApp Tracker 
                try
                {
                    App.Current.AnalyticsTracker.Send(new HitBuilders.EventBuilder()
                    .SetCategory("Offers Search")
                    .SetAction("Button Click: Cancel")
                    .SetLabel("Offers Screen")
                    .Build());
                }
                catch (System.Exception oException)
                {
                    throw;
                }

                if (Dialog != null)
                {
                    Dialog.Dismiss();
                }
            };

            var pbProgressBar = (ProgressBar)_vView.FindViewById(Resource.Id.pbProgressBar);

            var btnSearch = _vView.FindViewById<Button>(Resource.Id.btnSearch);
            btnSearch.Click += delegate (object a, EventArgs c)
            {
                var tvErrorMessage = _vView.FindViewById<TextView>(Resource.Id.tvErrorMessage);
                var etSearchTerm = _vView.FindViewById<EditText>(Resource.Id.etSearchTerm);
                var etSearchLocation = _vView.FindViewById<EditText>(Resource.Id.etSearchLocation);

                // Hides any earlier error and disables Search, so taps can't start a second search
                // while this one is running.
                if (Activity != null)
                {
                    Activity.RunOnUiThread(() =>
                    {
                        tvErrorMessage.Visibility = ViewStates.Gone;
                        btnSearch.Enabled = false;
                    });
                }

                try
                {
                    // Everything from here to the end of the search runs off the UI thread,
                    // including SearchEntered handlers; any view work in them must be posted back
                    // to the UI thread.
                    var oThread = new System.Threading.Thread(delegate ()
                    {
                        if (etSearchTerm != null && etSearchLocation != null)
                        {
                            // Reads both texts once, so the analytics label and the event
                            // arguments carry the same values.
                            string sSearchTerm = etSearchTerm.Text;
                            string sSearchLocation = etSearchLocation.Text;

                            // AnalyticsApp Tracker 
                            try
                            {
                                App.Current.AnalyticsTracker.Send(new HitBuilders.EventBuilder()
                                .SetCategory("Offers Search")
                                .SetAction("Button Click: Search: " + sSearchLocation + " : " + sSearchTerm)
                                .SetLabel("Offers Search Screen")
                                .Build());
                            }
                            catch (System.Exception oException)
                            {
                                throw;
                            }

                            if (Activity != null)
                            {
                                Activity.RunOnUiThread(() =>
                                {
                                    if (pbProgressBar != null)
                                    {
                                        pbProgressBar.Visibility = ViewStates.Visible;
                                    }
                                });
                            }
                            // Sends the current spinner fields; an "All" choice arrives as an
                            // empty string, and the distance is 25, 50 or 100.
                            SearchEntered(this, new SearchEnteredEventArgs { SearchLocation = sSearchLocation, SearchTerm = sSearchTerm, Distance = _iSelectedSortByDistance, Category = _sSelectedCategory, OfferType = _sSelectedOfferType });
                            if (Dialog != null)
                            {
                                Dialog.Dismiss();
                            }
                            // Re-enables Search and hides the progress bar once the subscribers
                            // have returned and the dialog has been dismissed.
                            if (Activity != null)
                            {
                                Activity.RunOnUiThread(() =>
                                {
                                    if (pbProgressBar != null)
                                    {
                                        btnSearch.Enabled = true;
                                        pbProgressBar.Visibility = ViewStates.Gone;
                                    }
                                });
                            }
                        }
                    });
                    oThread.Start();
                }
                catch (System.Exception e)
                {
                    if (Activity != null)
                    {
                        Activity.RunOnUiThread(() =>
                        {
                            btnSearch.Enabled = true;
                            // Shows a general error message in place of the hidden error text and
                            // makes Search available again.
                            tvErrorMessage.Text = GetString(Resource.String.ErrorGeneral);
                            tvErrorMessage.Visibility = ViewStates.Visible;
                        });
                    }
                }
            };
            return _vView;
        }

        private void SCategorySpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var spinner = (Spinner)sender;
            // Stores the selected entry's display text; the "All Categories" entry becomes an
            // empty string, meaning no category filter.
            _sSelectedCategory = spinner.GetItemAtPosition(e.Position).ToString();
            if (_sSelectedCategory == "All Categories")
            {
                _sSelectedCategory = "";
            }
        }

        private void SOfferTypeSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var spinner = (Spinner)sender;
            // Works the same way for offer type, turning "All" into an empty string.
            _sSelectedOfferType = spinner.GetItemAtPosition(e.Position).ToString();
            if (_sSelectedOfferType == "All")
            {
                _sSelectedOfferType = "";
            }
        }

        private void SSortBySpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var spinner = (Spinner)sender;
            // Matches on the label prefix, so "Distance 50 Miles" and "Distance 50 Kilometers"
            // both give 50. Labels matching none of the three prefixes keep the previous value.
            var sValue = spinner.GetItemAtPosition(e.Position).ToString();
            if (sValue.StartsWith("Distance 25"))
            {
                _iSelectedSortByDistance = 25;
            }
            else if (sValue.StartsWith("Distance 50"))
            {
                _iSelectedSortByDistance = 50;
            }
            else if (sValue.StartsWith("Distance 100"))
            {
                _iSelectedSortByDistance = 100;
            }
        }


        public override void OnResume()
        {
            base.OnResume();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
