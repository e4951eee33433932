/*
 * Dialog fragment that names and saves a campground filter. It prefills a default name; on Save it
 * stores the filter in the app preferences, makes it the current filter on App.Current, raises
 * OnFilterSaved and closes. The fragment is retained across configuration changes, and
 * OnDestroyView works with that setting when the view is torn down. Preferences are read or
 * written only when the content profile reports them as available, but the event and the dismissal
 * happen either way.
 */
using System;

using Android.Views;
using Android.Widget;
using Android.OS;

using Renvedor.Mobile.AL.Factories;
using Renvedor.Mobile.Models;
using Android.Content;
using Android.Views.InputMethods;
using Renvedor.AndroidApp;

namespace Renvedor.Mobile.AL.Campground
{
    public class CampFilterNameDialog : RenvedorDialog
    {
        CampgroundFilter _cfFilter;
        /// <summary>
        /// Initialising the event with an empty delegate lets the click handler raise it without a
        /// null check when nobody has subscribed.
        /// </summary>
        public event EventHandler<EventArgs> OnFilterSaved = delegate { };

        private TextView _tvName = null;

        public CampFilterNameDialog(CampgroundFilter cfFilter)
        {
            _cfFilter = cfFilter;
        }

        public override void OnDestroyView()
        {
            // For a retained fragment, the dismiss message is cleared so that destroying the view
            // does not send it.
            if (Dialog != null && base.RetainInstance)
                Dialog.SetDismissMessage(null);

            base.OnDestroyView();
        }

        public override void OnCreate(Bundle bSavedInstanceState)
        {
            base.OnCreate(bSavedInstanceState);
            base.RetainInstance = true;
        }

        public override View OnCreateView(LayoutInflater iInflater, ViewGroup vgContainer, Bundle bSavedInstanceState)
        {
            UserPreference upUserPreference = new UserPreference();
            ContentProfile cpfProfile = new ContentProfileFactory().Construct();

            AnalyticsScreenName = "Save Filter Screen";

            // The no-title feature has to be requested before the dialog's content is set, which
            // is why this comes before inflating.
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);

            var vwCell = iInflater.Inflate(Resource.Layout.dialog_save_filter, vgContainer, true);
            Button btnSaveFilter = vwCell.FindViewById<Button>(Resource.Id.btnSaveFilter);
            _tvName = vwCell.FindViewById<TextView>(Resource.Id.tvName);

            if (cpfProfile.IsPreferencesAvailable) {
                App.Current.Preferences.UpdateContentProfile(cpfProfile);

                if (_tvName != null) {
                    // The default name counts past the filters already saved: with two stored
                    // filters it reads "Filter 3".
                    _tvName.Text = "Filter " + (App.Current.Preferences.GetCampgroundFilters().Count + 1).ToString();
                }
            }

            btnSaveFilter.Click += (a, c) => {

                if (cpfProfile.IsPreferencesAvailable) {
                    App.Current.Preferences.UpdateContentProfile(new ContentProfileFactory());

                    _cfFilter.Name = _tvName.Text;
                    // The ID is cleared to 0 before the add. The ID that AddCampgroundFilter
                    // returns then becomes the app's current filter ID, stored alongside the
                    // filter object itself.
                    _cfFilter.ID = 0;
                    int iFilterID = App.Current.Preferences.AddCampgroundFilter(_cfFilter);

                    App.Current.CampgroundFilterID = iFilterID;
                    App.Current.CampgroundFilter = _cfFilter;
                }

                this.OnFilterSaved(this, new EventArgs());
                Dialog.Dismiss();
            };

            return vwCell;
        }

        public override void OnResume()
        {
            // Both dimensions wrap the content, sizing the dialog window to its layout each time
            // it resumes.
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

            base.OnResume();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
