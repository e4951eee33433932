/*
 * A dialog fragment for editing a campground filter. It shows saved filters, site types and
 * amenities as one sectioned list. Checkbox events add or remove names in a working filter,
 * _cfFilter. That filter starts as a copy of App.Current.CampgroundFilter and reaches app state
 * only through Apply. Clear, Apply, selecting or clearing a saved filter, and saving via the name
 * dialog each raise OnFilterChanged and dismiss the dialog. Deleting a saved filter raises the
 * event only when that filter was the applied one. RetainInstance, together with the OnDestroyView
 * override, keeps the instance and its working filter alive across configuration changes.
 */
using Android.App;
using Android.Views;
using Android.OS;
using Android.Widget;
using System;
using System.Collections.Generic;
using Renvedor.Mobile.Models;
using Renvedor.Mobile.AL.Factories;
using Renvedor.Mobile.Business;

namespace Renvedor.Mobile.AL.Campground
{
    public class CampFilterDialog : RenvedorDialog
    {
        /// <summary>
        /// Combined sectioned adapter shown in the list; FillAdapterData replaces it each time it
        /// runs.
        /// </summary>
        SeparatedListAdapter _oAdapter;
        CampFilterListAdapter _cflaFilterAdapter;
        /// <summary>
        /// Saved filters read from preferences; left unset when preferences are unavailable.
        /// </summary>
        List<CampgroundFilter> _lFilters;
        ListView _lvListView;
        /// <summary>
        /// Working filter toggled by the checkboxes; Apply hands this same object to the app.
        /// </summary>
        CampgroundFilter _cfFilter;
        Button _btnApply;
        Button _bntSave;
        ImageButton _btnClear;
        /// <summary>
        /// Initialised with an empty delegate so raising it with no subscribers does not throw.
        /// </summary>
        public event EventHandler<EventArgs> OnFilterChanged = delegate { };
        /// <summary>
        /// Static, so it holds the name dialog most recently opened from Save, shared by all
        /// instances.
        /// </summary>
        public static CampFilterNameDialog _cfndDialog;

        /// <summary>
        /// Copies the applied filter's lists into new List instances, so toggling checkboxes here
        /// leaves the applied filter unchanged until Apply.
        /// </summary>
        public CampFilterDialog()
            : base()
        {
            _cfFilter = new CampgroundFilter();

            // init filter to whatever is currently applied as a filter
            if (AndroidApp.App.Current.CampgroundFilter != null)
            {
                _cfFilter.Amenities = new List<Amenity>(AndroidApp.App.Current.CampgroundFilter.Amenities);
                _cfFilter.Accomodations = new List<Accomodation>(AndroidApp.App.Current.CampgroundFilter.Accomodations);
            }
        }
        /// <summary>
        /// For a retained instance, clearing the dismiss message before the view is torn down stops
        /// the dialog from being dismissed during a configuration change.
        /// </summary>
        public override void OnDestroyView()
        {
            if (Dialog != null && RetainInstance)
                Dialog.SetDismissMessage(null);
            base.OnDestroyView();
        }

        public override void OnCreate(Bundle bSavedInstanceState)
        {
            base.OnCreate(bSavedInstanceState);
            // Keeps this fragment, and with it _cfFilter, across rotation instead of recreating
            // it.
            RetainInstance = true;
        }

        public override View OnCreateView(LayoutInflater iInflater, ViewGroup vgContainer, 
            Bundle bSavedInstanceState)
        {
            // Window features must be requested before content is added, so this precedes
            // inflation.
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            View vView = iInflater.Inflate(Resource.Layout.CampgroundFilterDialog, vgContainer, true);
            AnalyticsScreenName = "Filter Screen";
           
            UserPreference upPreferences = new UserPreference();
            ContentProfile cpfProfile = new AL.Factories.ContentProfileFactory().Construct();
            // Refreshes the preferences' content profile before FillAdapterData reads saved
            // filters from it.
            if (cpfProfile.IsPreferencesAvailable == true)
            {
                AndroidApp.App.Current.Preferences.UpdateContentProfile(new AL.Factories.ContentProfileFactory());
            }

            _lvListView = vView.FindViewById<ListView>(Resource.Id.lv_CampgroundFilter);
            // Needs _lvListView looked up first; with no list view, no adapter is attached.
            FillAdapterData(cpfProfile);

            Button btnCloseFilter = vView.FindViewById<Button>(Resource.Id.btn_close_filter);
            if (btnCloseFilter != null)
            {
                btnCloseFilter.Click += delegate
                {
                    Dialog.Dismiss();
                };
            }

            _btnClear = vView.FindViewById<ImageButton>(Resource.Id.btn_clear_filter);
            if (_btnClear != null)
            {
                // Starts hidden; UpdateSaveButtonState at the end shows it only when a filter is
                // applied app-wide.
                _btnClear.Visibility = ViewStates.Gone;
                _btnClear.Click += delegate
                {
                    // Removes both the saved-filter ID and the filter, so listeners see no filter
                    // at all.
                    AndroidApp.App.Current.CampgroundFilterID = null;
                    AndroidApp.App.Current.CampgroundFilter = null;
                    OnFilterChanged(this, new EventArgs());
                    Dialog.Dismiss();
                };
            }
            _bntSave = vView.FindViewById<Button>(Resource.Id.btn_save_filter);
            if (_bntSave != null)
            {
                // Hands the working filter, not the applied one, to the name dialog; when it
                // reports a save, cfndDialog_OnFilterSaved closes this dialog too.
                _bntSave.Click += delegate 
                {
                    var ft = FragmentManager.BeginTransaction();
                    _cfndDialog = new CampFilterNameDialog(_cfFilter);
                    _cfndDialog.OnFilterSaved += cfndDialog_OnFilterSaved;
                    _cfndDialog.Show(ft, "CampFilterNameDialog");
                };
            }
            _btnApply = vView.FindViewById<Button>(Resource.Id.btn_apply_filter);
            if (_btnApply != null)
            {
                // Initial state only: when all three buttons exist, UpdateSaveButtonState below
                // recomputes this from the working filter.
                if (AndroidApp.App.Current.CampgroundFilter != null)
                {
                    // a filter was previously set so show apply button
                    _btnApply.Visibility = ViewStates.Visible;
                }
                else
                {
                    _btnApply.Visibility = ViewStates.Gone;
                }
                  
                _btnApply.Click += delegate
                {
                    // The ID is cleared because an ad-hoc filter no longer matches any saved
                    // filter.
                    AndroidApp.App.Current.CampgroundFilter = _cfFilter;
                    AndroidApp.App.Current.CampgroundFilterID = null;
                    OnFilterChanged(this, new EventArgs());
                    Dialog.Dismiss();
                };
            }
            // Runs after all three buttons are looked up, since it does nothing if any of them is
            // missing.
            UpdateSaveButtonState();
            return vView;
        }

        /// <summary>
        /// Dismisses first, then notifies listeners so they can refresh the filter dropdown.
        /// </summary>
        private void cfndDialog_OnFilterSaved(object sender, EventArgs e)
        {
            // pass along filter saved event to inherted fragment to refresh the filter dropdown
            Dialog.Dismiss();
            OnFilterChanged(this, new EventArgs());
        }

        /// <summary>
        /// Builds a fresh sectioned adapter and attaches it to the list. The "Saved Filters"
        /// section is added only when preferences are available and at least one filter exists;
        /// "Site Types" and "Amenities" are always added. The two checkbox adapters receive the
        /// working filter's lists so they can show the current selections. The method runs again
        /// after a delete, and then it subscribes to new adapters.
        /// </summary>
        private void FillAdapterData(ContentProfile cpfProfile)
        {
            _oAdapter = new SeparatedListAdapter(Activity);
            if (_lvListView != null)
            {
                if (cpfProfile.IsPreferencesAvailable == true && AndroidApp.App.Current.Preferences != null)
                {
                    _lFilters = AndroidApp.App.Current.Preferences.GetCampgroundFilters();
                    if (_lFilters != null && _lFilters.Count > 0)
                    {
                        _cflaFilterAdapter = new CampFilterListAdapter(Activity, _lFilters);
                        _oAdapter.AddSection("Saved Filters", _cflaFilterAdapter);
                        _cflaFilterAdapter.OnFilterDeleted += cflaFilterAdapter_OnFilterDeleted;
                        _cflaFilterAdapter.OnFilterSelected += cflaFilterAdapter_OnFilterSelected;
                        _cflaFilterAdapter.OnFilterCleared += _cflaFilterAdapter_OnFilterCleared;
                    }
                }

                // acccomodations
                List<Accomodation> aAccomodations = CampgroundFilterBLL.GetAvailableAccomodations();
                CampAccomodationListAdapter calaAccomodationAdapter = new CampAccomodationListAdapter(
                    Activity, aAccomodations, _cfFilter.Accomodations);
                calaAccomodationAdapter.OnItemCheckboxChanged += calaAccomodationAdapter_OnItemCheckboxChanged;
                _oAdapter.AddSection("Site Types", calaAccomodationAdapter);

                // amenities
                List<Amenity> aAmenities = CampgroundFilterBLL.GetAvailableAmenities();
                CampAmenityListAdapter calaAmenityAdapter = new CampAmenityListAdapter(Activity, aAmenities, _cfFilter.Amenities);
                calaAmenityAdapter.OnItemCheckboxChanged += calaAmenityAdapter_OnItemCheckboxChanged;
                _oAdapter.AddSection("Amenities", calaAmenityAdapter);
                _lvListView.Adapter = _oAdapter;
            }
        }

        /// <summary>
        /// Behaves like the Clear button: drops the applied filter and its ID, notifies, then
        /// closes.
        /// </summary>
        private void _cflaFilterAdapter_OnFilterCleared(object sender, CampFilterClearedEventArgs e)
        {
            // no filter has been applied
            AndroidApp.App.Current.CampgroundFilterID = null;
            AndroidApp.App.Current.CampgroundFilter = null;
            OnFilterChanged(this, new EventArgs());
            Dialog.Dismiss();
        }

        /// <summary>
        /// Checking adds a new Amenity that carries only the name. Unchecking removes the first
        /// entry whose name matches, so checking and then unchecking "X" leaves the list as it was.
        /// Button visibility is then recomputed.
        /// </summary>
        void calaAmenityAdapter_OnItemCheckboxChanged(object sender, CampAmenityEventArgs e)
        {
            if (_cfFilter.Amenities == null)
            {
                _cfFilter.Amenities = new List<Amenity>();
            }
            if (e.Checked == true)
            {
                _cfFilter.Amenities.Add(new Amenity
               {
                   Name = e.Amenity.Name,
               });
            }
            else
            {
                Amenity _aTemp = _cfFilter.Amenities.Find(a => a.Name == e.Amenity.Name);
                if (_aTemp != null)
                {
                    _cfFilter.Amenities.Remove(_aTemp);
                }
            }
            UpdateSaveButtonState();
        }

        /// <summary>
        /// Mirrors the amenity handler: entries are matched by name, and a new object holding just
        /// the name is added on check.
        /// </summary>
        void calaAccomodationAdapter_OnItemCheckboxChanged(object sender, CampAccomodationEventArgs e)
        {
            if (_cfFilter.Accomodations == null)
            {
                _cfFilter.Accomodations = new List<Accomodation>();
            }
            if (e.Checked == true)
            {
                _cfFilter.Accomodations.Add(new Accomodation
                {
                    Name = e.Accomodation.Name,
                });
            }
            else
            {
                Accomodation _aTemp = _cfFilter.Accomodations.Find(a => a.Name == e.Accomodation.Name);
                if (_aTemp != null)
                {
                    _cfFilter.Accomodations.Remove(_aTemp);
                }
            }
            UpdateSaveButtonState();
        }

        /// <summary>
        /// Save and Apply show when the working filter has at least one site type or amenity. For
        /// example, 0 site types and 2 amenities makes them visible, while both lists null or empty
        /// hides them. Clear depends instead on whether a filter is applied app-wide. Nothing
        /// happens unless all three buttons were found.
        /// </summary>
        private void UpdateSaveButtonState()
        {
            bool bVisible = false;

            if (_bntSave != null 
            && _btnApply != null 
            && _btnClear != null 
            )
            {
                if ((_cfFilter.Accomodations == null) 
                    || ((_cfFilter.Accomodations != null) 
                    && (_cfFilter.Accomodations.Count == 0))
                )
                {
                    if ((_cfFilter.Amenities == null) 
                        || ((_cfFilter.Amenities != null) 
                        && (_cfFilter.Amenities.Count == 0))
                    )
                    {
                        bVisible = false;
                    }
                    else
                    {
                        bVisible = true;
                    }
                }
                else
                {
                    bVisible = true;
                }
        
                // Without an attached activity the buttons keep their current visibility.
                if (Activity != null)
                {
                    Activity.RunOnUiThread(() =>
                    {
                        if (bVisible == true)
                        {
                            _bntSave.Visibility = ViewStates.Visible;
                            _btnApply.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            _bntSave.Visibility = ViewStates.Gone;
                            _btnApply.Visibility = ViewStates.Gone;
                        }
                        if(AndroidApp.App.Current.CampgroundFilter != null)
                        {
                            _btnClear.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            _btnClear.Visibility = ViewStates.Gone;
                        }
                    });
                }
            }

        }

        /// <summary>
        /// Loads the saved filter by ID into app state. If preferences are unavailable or the ID is
        /// not found, app state stays as it was, but the dialog still closes and notifies.
        /// </summary>
        void cflaFilterAdapter_OnFilterSelected(object sender, CampFilterSelectedEventArgs e)
        {
            // get event data and parse with campground search bll method
            UserPreference upPreferences = new UserPreference();
            ContentProfile cpfProfile = new ContentProfileFactory().Construct();
            if (cpfProfile.IsPreferencesAvailable == true)
            {
                AndroidApp.App.Current.Preferences.UpdateContentProfile(cpfProfile);
                CampgroundFilter cgfFilter = AndroidApp.App.Current.Preferences.GetCampgroundFilter(e.ID);
                if (cgfFilter != null)
                {
                    AndroidApp.App.Current.CampgroundFilterID = cgfFilter.ID;
                    AndroidApp.App.Current.CampgroundFilter = cgfFilter;
                }
            }
            Dialog.Dismiss();
            OnFilterChanged(this, new EventArgs());
        }

        /// <summary>
        /// Deletes the saved filter. If it was the applied one, this clears app state, hides Apply
        /// and notifies. The list is then rebuilt so the deleted entry disappears; the Saved
        /// Filters section is dropped when none remain.
        /// </summary>
        void cflaFilterAdapter_OnFilterDeleted(object sender, CampFilterDeletedEventArgs e)
        {
            UserPreference upPreferences = new UserPreference();
            ContentProfile cpfProfile = new ContentProfileFactory().Construct();
            if (cpfProfile.IsPreferencesAvailable == true)
            {
                AndroidApp.App.Current.Preferences.UpdateContentProfile(cpfProfile);
                AndroidApp.App.Current.Preferences.DeleteCampgroundFilter(e.ID);
                if (AndroidApp.App.Current.CampgroundFilterID != null 
                    && AndroidApp.App.Current.CampgroundFilterID == e.ID)
                {
                    AndroidApp.App.Current.CampgroundFilterID = null;
                    AndroidApp.App.Current.CampgroundFilter = null;
                    if (Activity != null)
                    {
                        Activity.RunOnUiThread(() =>
                        {
                            if (_btnApply != null)
                            {
                                _btnApply.Visibility = ViewStates.Gone;
                            }
                        });
                    }
                    OnFilterChanged(this, new EventArgs());
                }
                
                FillAdapterData(cpfProfile);
                if (Activity != null)
                {
                    Activity.RunOnUiThread(() =>
                    {
                        // FillAdapterData has already attached the new adapter; this asks the list
                        // to redraw from it.
                        _oAdapter.NotifyDataSetChanged();
                    });
                }
            }
        }

        /// <summary>
        /// Resizes the window to wrap its content on every resume, including after rotation.
        /// </summary>
        public override void OnResume()
        {
            // size dialog to its content
            // walkaround so orientation change work
            Dialog.Window.SetLayout(WindowManagerLayoutParams.WrapContent, WindowManagerLayoutParams.WrapContent);

            base.OnResume();
        }

        public override void OnPause()
        {
            base.OnPause();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
