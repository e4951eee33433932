/*
 * Shows the detail screen for one campground, loaded by ID through the business layer. OnCreate
 * takes the ID from saved state when the constructor gave none, then calls InitializeData, which
 * fills the campground, its event counts and a cover-photo list. OnCreateView builds either the
 * full details layout or a "none" layout, depending on whether a campground was loaded. In the
 * full layout each button is shown or hidden from the loaded counts and strings, and a tap opens a
 * dialog fed by a Bundle or replaces the screen through LoadFragment, often after sending an
 * analytics event. The scroll position moves from OnPause or saved state into _iViewX/_iViewY and
 * is reapplied in OnResume, and OnDestroy detaches drawables from the built view tree.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using static Android.Gms.Analytics.HitBuilders;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Content;
using Android.Views;
using Android.Animation;
using Android.Views.InputMethods;
using Android.Widget;

using Renvedor.Mobile.AL;
using Renvedor.Mobile.AL.Campground;
using Renvedor.Mobile.AL.Factories;
using Renvedor.Mobile.Models;

#endregion

using Fragment = Android.Support.V4.App.Fragment;
using FragmentTransaction = Android.Support.V4.App.FragmentTransaction;

namespace Renvedor.AndroidApp
{
    /// <summary>
    /// Fragment for a single campground's details; the loaded data lives in fields set in OnCreate
    /// and read later by OnCreateView and by the click handlers it attaches. LoadFragment,
    /// IsDualPane and AnalyticsScreenName are not declared here and come from the base class chain.
    /// </summary>
    public class CampDetailsFragment : FragmentBase
    {
        #region Fields (8)

        /// <summary>
        /// Campground being shown; 0 means none, in which case InitializeData loads nothing and
        /// OnCreateView inflates the "none" layout.
        /// </summary>
        private int _iCampgroundID;
        /// <summary>
        /// Created in InitializeData only when data is available; kept so the photos button handler
        /// can query albums later, long after OnCreate has returned.
        /// </summary>
        private CampgroundsBLL _cCampgroundsBLL;
        /// <summary>
        /// Loaded campground, or null when the ID is 0, data is unavailable or the lookup found
        /// nothing; null leads to the "none" layout and makes the Share item do nothing.
        /// </summary>
        private Campground _cCampground;
        /// <summary>
        /// Scroll position, written by OnPause and OnViewStateRestored and applied by OnResume;
        /// both start at 0, so a fresh screen opens at the top.
        /// </summary>
        private int _iViewX;
        private int _iViewY;
        /// <summary>
        /// Images for the header gallery; null when the campground has neither cover photos nor
        /// photo albums, empty when the named album is missing, and the gallery is hidden in both
        /// cases.
        /// </summary>
        private List<CoverPhoto> _lCoverPhotos;
        /// <summary>
        /// Set only when the full details layout is built, so every null check on it doubles as a
        /// test for whether that layout exists.
        /// </summary>
        private ScrollView _svScrollView;
        /// <summary>
        /// Root view returned by OnCreateView, kept so OnDestroy can walk the tree and release
        /// drawables.
        /// </summary>
        private View _vView;

        #endregion Fields

        #region Constructors (2)

        /// <summary>
        /// Parameterless constructor used when Android recreates the fragment; the ID then comes
        /// from the saved Bundle in OnCreate.
        /// </summary>
        public CampDetailsFragment()
        {
        }

        /// <summary>
        /// The ID is kept only in a field, not in Arguments, so after recreation it survives only
        /// through the "CampgroundID" key written in OnSaveInstanceState.
        /// </summary>
        public CampDetailsFragment(int iCampgroundID)
        {
            _iCampgroundID = iCampgroundID;
        }

        #endregion Constructors

        #region Methods (11)

        // Public Methods (6) 

        public override void OnDestroy()
        {
            base.OnDestroy();

            // Only the full details layout sets the scroll view, so the "none" layout is not
            // walked.
            if (_svScrollView != null)
            {
                // UnbindDrawables clears background callbacks and empties view groups so drawables
                // stop pointing back at views, then a collection is forced to reclaim the released
                // objects.
                UnbindDrawables(_vView);
                System.GC.Collect();
            }

            // Dropping the references lets the destroyed view tree be collected even while the
            // fragment instance is still alive.
            _vView = null;
            _svScrollView = null;
        }
        /// <summary>
        /// Builds the screen from the state loaded in OnCreate; runs again each time the view is
        /// recreated, so every handler below is attached to fresh views and reads the current
        /// fields when it fires.
        /// </summary>
        public override View OnCreateView(LayoutInflater iInflater,
                                          ViewGroup vgContainer,
                                          Bundle bSavedInstanceState)
        {
            #region OnCreateView Definition 

            // Hides any soft keyboard still open on the activity window before the details are
            // shown.
            InputMethodManager imm = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
            imm.HideSoftInputFromWindow(this.Activity.Window.DecorView.WindowToken, 0);

            _vView = null;
            
            UserPreference preference = new UserPreference();

            // A fresh content profile is pushed into preferences here; the same profile later
            // decides whether the favorites button is set up.
            IContentProfileFactory profileFactory = new ContentProfileFactory();
            ContentProfile cProfile = profileFactory.Construct();

            // Update Content Profile
            App.Current.Preferences.UpdateContentProfile(cProfile);

            // Dual pane means the activity has a visible detailsFrame; for example a layout
            // without that view gives false, and the recent/favorites button row is then shown.
            View vDualPaneView = Activity.FindViewById(Resource.Id.detailsFrame);
            IsDualPane = vDualPaneView != null && vDualPaneView.Visibility == ViewStates.Visible;

            // Both checks are needed: a nonzero ID whose lookup failed still leaves _cCampground
            // null and falls through to the "none" layout.
            if (_iCampgroundID != 0 && _cCampground != null)
            {
                // update screen name
                AnalyticsScreenName = "Campground: " + _cCampground.Alias;

                #region Campground View

                // attachToRoot is false because the fragment manager attaches the returned view to
                // the container itself.
                _vView = iInflater.Inflate(Resource.Layout.CampgroundDetails, vgContainer, false);
                _svScrollView = _vView.FindViewById<ScrollView>(Resource.Id.scrollview);
                
                // Setup Header

                ImageView imgSegmentation = _vView.FindViewById<ImageView>(Resource.Id.detailsHeaderRENVEDORSegmentationIconImgView);
                // Each lookup is null-checked so a layout variant without a given view still
                // builds.
                if (imgSegmentation != null)
                {
                    #region RENVEDOR Segmentation

                    // Maps the segmentation type to a logo; a value outside these four leaves the
                    // layout's own image in place.
                    if (_cCampground.Segmentation == Campground.SegmentationTypes.Standard)
                        imgSegmentation.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.renvedor_logo));
                    else if (_cCampground.Segmentation == Campground.SegmentationTypes.Holiday)
                        imgSegmentation.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.renvedor_holiday_logo));
                    else if (_cCampground.Segmentation == Campground.SegmentationTypes.Resort)
                        imgSegmentation.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.renvedor_resort_logo));
                    else if (_cCampground.Segmentation == Campground.SegmentationTypes.Journey)
                        imgSegmentation.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.renvedor_journey_logo));

                    #endregion
                }

                // Setup Header
                ImageView imgCountry = _vView.FindViewById<ImageView>(Resource.Id.detailsHeaderRENVEDORCountryIconImgView);
                if (imgCountry != null)
                {
                    #region RENVEDOR Country

                    // Compared after ToLower, so "Canada" and "CANADA" both show the country icon;
                    // any other country hides it with Gone, which also frees its space.
                    if (_cCampground.Country.ToLower() == "canada")
                        imgCountry.Visibility = ViewStates.Visible;
                    else
                        imgCountry.Visibility = ViewStates.Gone;

                    #endregion
                }

                // Setup Cover Photos
                Gallery gDetailGallery = _vView.FindViewById<Gallery>(Resource.Id.detailsCoverPhotosGallery);
                
                if (gDetailGallery != null)
                {
                    #region Cover Photos

                    // The gallery appears only when there is at least one photo; an empty list
                    // from InitializeData hides it just as a null one does.
                    if (_lCoverPhotos != null && _lCoverPhotos.Count > 0)
                    {
                        gDetailGallery.Visibility = ViewStates.Visible;
                        // The adapter gets the application context rather than the activity.
                        gDetailGallery.Adapter = new CampGalleryImageAdapter(this.Activity.ApplicationContext,
                                                                             _lCoverPhotos);

                        // On tap the whole photo list plus the tapped index go to the dialog, so
                        // it can open at the chosen image and still page through the others.
                        gDetailGallery.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(delegate(object sender, AdapterView.ItemClickEventArgs args)
                        {
                            // Display image dialog
                            CoverPhoto cCoverPhoto = _lCoverPhotos[args.Position];

                            FragmentTransaction ftTranaction = FragmentManager.BeginTransaction();
                            CampCoverImagesDialog cCoverImageDialog = new CampCoverImagesDialog();

                            // add the images and alias & position to the dialog object
                            Bundle dialogBundle = new Bundle();
                            // The list is passed as a serialized string because a Bundle cannot
                            // hold the CoverPhoto objects directly.
                            string serializedData = Renvedor.Mobile.Helpers.SerializationHelper.SerializeObject<List<CoverPhoto>>(_lCoverPhotos);

                            // The "Images" key is written only when serialization produced text,
                            // while Alias and Position are always set.
                            if (!string.IsNullOrEmpty(serializedData))
                            {
                                dialogBundle.PutString("Images", serializedData);
                            }

                            dialogBundle.PutString("Alias", _cCampground.Alias);
                            dialogBundle.PutInt("Position", args.Position);
                            cCoverImageDialog.Arguments = dialogBundle;

                            // The dialog commits the started transaction itself when shown under
                            // the "ImageDialog" tag.
                            cCoverImageDialog.Show(ftTranaction, "ImageDialog");
                        });
                    }
                    else
                    {
                        gDetailGallery.Visibility = ViewStates.Gone;
                    }

                    #endregion
                }

                #region Button Bar

                Button btnAlert = _vView.FindViewById<Button>(Resource.Id.detailsAlertBtn);
                // The alert button is shown only when Alert text exists; its content goes into a
                // CampDetail whose remaining fields are null.
                if (!string.IsNullOrEmpty(_cCampground.Alert))
                {
                    if (btnAlert != null)
                    {
                        btnAlert.Visibility = ViewStates.Visible;
                        btnAlert.Click += delegate
                        {
                            FragmentTransaction ftTranaction = FragmentManager.BeginTransaction();

                            string htmlFormatted = _cCampground.Alert;

                            // The alert text is passed as HTML together with the alias, the ID and
                            // a fixed title.
                            new CampDetailDialog(new CampDetail(_cCampground.Alias, _cCampground.CampgroundID, "Campground Alert", htmlFormatted, null, null, null, null))
                            .Show(ftTranaction, "AlertDetailDialog");
                            
                        };

                        #region Flash Button

                        // ObjectAnimator arrived with API level 11, so older devices show the
                        // button without the flash.
                        if ((int)Android.OS.Build.VERSION.SdkInt >= 11)
                        {
                            Color colorRed = Color.White;
                            Color colorWhite = Color.Red;

                            // Animates the button's backgroundColor property from the first value,
                            // Color.White, to the second, Color.Red.
                            ObjectAnimator oaFlash = ObjectAnimator.OfInt(btnAlert,
                                                                          "backgroundColor",
                                                                          new int[] { (int)colorRed, (int)colorWhite });

                            // Each pass takes 500 ms; RepeatCount 2 gives three passes, and
                            // Reverse makes them white→red, red→white, white→red, about 1.5 s in
                            // total, ending on red.
                            oaFlash.SetDuration(500);
                            // ArgbEvaluator blends each colour channel separately; plain integer
                            // interpolation between the two packed colours would pass through
                            // unrelated colours.
                            oaFlash.SetEvaluator(new ArgbEvaluator());
                            oaFlash.RepeatCount = 2;
                            oaFlash.RepeatMode = ValueAnimatorRepeatMode.Reverse;
                            oaFlash.Start();
                        }

                        #endregion
                    }
                }
                else
                {
                    // With no alert text the button is removed from the layout.
                    btnAlert.Visibility = ViewStates.Gone;
                }
                #endregion

                RatingBar rbScore = _vView.FindViewById<RatingBar>(Resource.Id.detailsHeaderScoreRatingBar);
                TextView tvRatingsCount = _vView.FindViewById<TextView>(Resource.Id.detailsHeaderRatingsCount);

                // The bar and the count label are handled together; if either view is missing,
                // neither is touched.
                if (rbScore != null && tvRatingsCount != null)
                {
                    #region Rating Bar

                    // reset rating count
                    if (_cCampground.RatingsCount == 0)
                    {
                        // With zero ratings both the stars and the count are hidden rather than
                        // showing an empty score.
                        rbScore.Visibility = ViewStates.Gone;
                        tvRatingsCount.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        rbScore.Visibility = ViewStates.Visible;
                        tvRatingsCount.Visibility = ViewStates.Visible;

                        // Configured as a read-only indicator in half-star steps, so taps do not
                        // change the displayed score.
                        rbScore.Clickable = false;
                        rbScore.StepSize = 0.5f;
                        rbScore.Rating = (float)_cCampground.RatingsAverage;
                        rbScore.Focusable = false;
                        rbScore.IsIndicator = true;
                        // For example, RatingsCount 12 shows "(12 Reviews)".
                        tvRatingsCount.Text = "(" + _cCampground.RatingsCount + " Reviews)";

                        // Because the bar is a non-clickable indicator, a touch listener is what
                        // opens the reviews screen from it.
                        rbScore.Touch += delegate
                        {
                            #region Display Review Screen

                            LoadFragment(new CampReviewsFragment(_iCampgroundID));

                            #endregion
                        };
                    }

                    #endregion
                }

                TextView tvProperties = _vView.FindViewById<TextView>(Resource.Id.detailsPropertiesTxtView);
                TextView tvName = _vView.FindViewById<TextView>(Resource.Id.detailsNameTxtView);
                TextView tvAddress = _vView.FindViewById<TextView>(Resource.Id.detailsAddressTxtView);
                TextView tvContact = _vView.FindViewById<TextView>(Resource.Id.detailsContactTxtView);
                TextView tvCityStateZip = _vView.FindViewById<TextView>(Resource.Id.detailsCityStateZipTxtView);
                TextView tvDescription = _vView.FindViewById<TextView>(Resource.Id.detailsDescriptionTxtView);

                if (tvProperties != null)
                {
                    // For a seasonal campground with OpenDate 1 May and CloseDate 15 October this
                    // gives "Open May 1 - October 15" (month names follow the current culture);
                    // OpenAllYear gives "Open All Year".
                    tvProperties.Text = (_cCampground.CampgroundSeason.OpenAllYear == false) ? "Open " + _cCampground.CampgroundSeason.OpenDate.ToString("MMMM d") + " - " + _cCampground.CampgroundSeason.CloseDate.ToString("MMMM d") : "Open All Year";
                }

                if (tvName != null)
                {
                    tvName.Text = _cCampground.Name;
                }
                
                if (tvAddress != null)
                {
                    tvAddress.Text = _cCampground.Address;
                }

                if (tvContact != null)
                {
                    tvContact.Clickable = true;
                    tvContact.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
                    // The email address is wrapped in a mailto anchor and parsed as HTML;
                    // LinkMovementMethod is what makes the resulting link respond to taps.
                    tvContact.TextFormatted = Html.FromHtml("<a href=\"mailto:" + _cCampground.EmailAddress + "\">" + _cCampground.EmailAddress + "</a>");
                }

                if (tvCityStateZip != null)
                {
                    // For example City "Austin", code "TX" and postal code "78701" give "Austin,
                    // TX 78701".
                    tvCityStateZip.Text = _cCampground.City + ", " + _cCampground.StateProvinceCode + " " + _cCampground.PostalCode;
                }

                if (tvDescription != null)
                {
                    #region tvDescription.Text

                    try
                    {
                        // DirectoryCopy is preferred when non-empty, otherwise DescriptionMessage;
                        // both are rendered as HTML with tappable links.
                        tvDescription.TextFormatted = Html.FromHtml(!string.IsNullOrEmpty(_cCampground.DirectoryCopy) ? _cCampground.DirectoryCopy : _cCampground.DescriptionMessage);
                        
                        tvDescription.Clickable = true;
                        tvDescription.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
                    }
                    catch (System.Exception)
                    {
                        // If HTML parsing throws, the plain DescriptionMessage is shown instead,
                        // without link handling.
                        tvDescription.Text = _cCampground.DescriptionMessage;
                    }

                    #endregion
                }

                /// CAMPGROUND INFORMATION

				#region Display Map Button
                
                Button btnMap = _vView.FindViewById<Button>(Resource.Id.detailsMapBtn);
                if (btnMap != null)
                {
                    // Logs the tap, then opens the map only when the device reports a connection.
                    btnMap.Click += delegate
                    {
                        try
                        {
                            // The catch only rethrows, so a failed send ends the handler before
                            // the map is opened.
                            App.Current.AnalyticsTracker.Send(new EventBuilder()
                                .SetCategory("Campground Information")
                                .SetAction("Button Click: Map")
                                .SetLabel(_cCampground.Alias)
                                .Build());
                        }
                        catch
                        {
                            throw;
                        }

                        // The device profile is built on each tap, so connectivity is checked at
                        // the moment of the click.
                        IDeviceProfileFactory factory = new DeviceProfileFactory();
                        DeviceProfile dProfile = factory.Construct();

                        if (dProfile.HasConnection == false)
                        {
                            Android.Widget.Toast.MakeText(this.Activity.ApplicationContext, GetString(Resource.String.no_connection_message), Android.Widget.ToastLength.Short).Show();
                        }
                        else
                        {
                            // Setup latitude and longitude string
                            double dLatitude = Convert.ToDouble(_cCampground.Latitude.ToString("0.##"));
                            double dLongitude = Convert.ToDouble(_cCampground.Longitude.ToString("0.##"));

                            // Load Map
                            CampMapFragment cMapFragment = new CampMapFragment();
                            Bundle data = new Bundle();

                            // CampMapFragment receives the coordinates through its Arguments under
                            // the keys "Latitude" and "Longitude".
                            data.PutDouble("Latitude", dLatitude);
                            data.PutDouble("Longitude", dLongitude);
                            cMapFragment.Arguments = data;

                            this.LoadFragment(cMapFragment);
                        }
                    };
                }

                #endregion
                
				#region Display Reservation Screen Button
                
                Button btnReservations = _vView.FindViewById<Button>(Resource.Id.detailsReserveBtn);
                if (btnReservations != null)
                {
                    // The button appears only when reservations are active for the campground.
                    if (_cCampground.ActivateReservations == false)
                    {
                        btnReservations.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        btnReservations.Visibility = ViewStates.Visible;
                        btnReservations.Click += delegate
                        {
                            try
                            {
                                App.Current.AnalyticsTracker.Send(new EventBuilder()
                                    .SetCategory("Campground Information")
                                    .SetAction("Button Click: Reserve")
                                    .SetLabel(_cCampground.Alias)
                                    .Build());
                            }
                            catch
                            {
                                throw;
                            }

                            IDeviceProfileFactory factory = new DeviceProfileFactory();
                            DeviceProfile dProfile = factory.Construct();
                            if (dProfile.HasConnection == false)
                            {
                                Android.Widget.Toast.MakeText(this.Activity.ApplicationContext, GetString(Resource.String.no_connection_message), Android.Widget.ToastLength.Short).Show();
                            }
                            else
                            {
                                // load reservations screen
                                string url = string.Format("https://m.campgrounds-directory.example/campgrounds/{0}/reserve/?utm_campaign={1}&utm_source={2}&utm_medium={3}&utm_content={4}&utm_term={5}",
                                                           _cCampground.Alias,
                                                           "renvedor%20app%20referrals",
                                                           "mobileapp",
                                                           "android",
                                                           "campground_page",
                                                           "");

                                // The built address is handed to CampReserveFragment, which
                                // replaces the current screen.
                                LoadFragment(new CampReserveFragment(url));
                            }
                        };
                    }
                }

                #endregion

                #region Display Call Dialog Button
                
                Button btnCall = _vView.FindViewById<Button>(Resource.Id.detailsCallBtn);
                if (btnCall != null)
                {
                    // The call button is always wired when present; the dialog receives the alias
                    // and both the reservation and information phone numbers.
                    btnCall.Click += delegate
                    {
                        try
                        {
                            App.Current.AnalyticsTracker.Send(new EventBuilder()
                                .SetCategory("Campground Information")
                                .SetAction("Button Click: Call Dialog")
                                .SetLabel(_cCampground.Alias)
                                .Build());
                        }
                        catch
                        {
                            throw;
                        }

                        FragmentTransaction ftTranaction = FragmentManager.BeginTransaction();
                        
                        CampCallDialog cCallDialog = new CampCallDialog();
                        Bundle data = new Bundle();
                        data.PutString("Alias", _cCampground.Alias);
                        data.PutString("Reservation", _cCampground.PhoneNumberReservation);
                        data.PutString("Information", _cCampground.PhoneNumberInformation);
                        cCallDialog.Arguments = data;

                        cCallDialog.Show(ftTranaction, "CallDialog");
                    };
                }

                #endregion

                #region Display Directions Dialog Button
                
                Button btnDirections = _vView.FindViewById<Button>(Resource.Id.detailsDirectionsBtn);
                if (btnDirections != null)
                {
                    // The directions button is hidden when there is no directions text; otherwise
                    // its visibility is left as the layout sets it.
                    if (string.IsNullOrEmpty(_cCampground.DrivingDirections))
                    {
                        btnDirections.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        btnDirections.Click += delegate
                        {
                            try
                            {
                                App.Current.AnalyticsTracker.Send(new EventBuilder()
                                    .SetCategory("Campground Information")
                                    .SetAction("Button Click: Directions")
                                    .SetLabel(_cCampground.Alias)
                                    .Build());
                            }
                            catch
                            {
                                throw;
                            }

                            FragmentTransaction ftTranaction = FragmentManager.BeginTransaction();

                            string htmlFormatted = _cCampground.DrivingDirections;
                            string htmlLocatorMap = _cCampground.LocatorMap;

                            // The dialog receives the directions HTML, the locator map, and the
                            // coordinates cast to double without rounding, unlike the map button.
                            new CampDirectionsDialog(new CampDetail(_cCampground.Alias,
                                                                    _cCampground.CampgroundID, 
                                                                    "Campground Directions", 
                                                                    htmlFormatted, 
                                                                    htmlLocatorMap, 
                                                                    null, null, null),
                                                     (double)_cCampground.Latitude, 
                                                     (double)_cCampground.Longitude)
                                .Show(ftTranaction, 
                                      "DirectionsDetailDialog");
                        };
                    }
                }

                #endregion

                #region Display Photo Album Screen Button
                
                Button btnPhotos = _vView.FindViewById<Button>(Resource.Id.detailsPhotosBtn);
                if (btnPhotos != null)
                {
                    // The button is hidden when there are no albums at all.
                    if (_cCampground.PhotoAlbumCount == 0)
                    {
                        btnPhotos.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        btnPhotos.Visibility = ViewStates.Visible;
                        btnPhotos.Click += delegate
                        {
                            // With exactly one album that album opens directly; its ID is fetched
                            // on tap, and if the fetch returns nothing the tap does nothing. With
                            // more albums the album list opens.
                            if (_cCampground.PhotoAlbumCount == 1)
                            {
                                // Load the campground photos
                                List<PhotoAlbum> lPhotoAlbums = _cCampgroundsBLL.GetCampgroundPhotoAlbums(_iCampgroundID);

                                if (lPhotoAlbums != null && lPhotoAlbums.Count > 0)
                                {
                                    LoadFragment(new CampAlbumFragment(_iCampgroundID, lPhotoAlbums[0].PhotoAlbumID));
                                }

                            }
                            else
                            {
                                LoadFragment(new CampAlbumsFragment(_iCampgroundID));
                            }
                        };
                    }
                }

                #endregion

                #region Display On-Site Activities Button
                
                Button btnActivitiesOnSite = _vView.FindViewById<Button>(Resource.Id.detailsActivityCampgroundBtn);
                if (btnActivitiesOnSite != null)
                {
                    // Shown only when on-site activities exist; the list type tells
                    // CampActivitiesFragment which set to load.
                    if (_cCampground.ActivityCampgroundCount == 0)
                    {
                        btnActivitiesOnSite.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        btnActivitiesOnSite.Visibility = ViewStates.Visible;
                        btnActivitiesOnSite.Click += delegate
                        {
                            this.LoadFragment(new CampActivitiesFragment(_iCampgroundID, CampActivitiesFragment.ListTypes.Campground));
                        };
                    }
                }

                 #endregion
               
                #region Display Review Screen Button

                Button btnReviews = _vView.FindViewById<Button>(Resource.Id.detailsReviewsBtn);
                if (btnActivitiesOnSite != null)
                {
                    // The reviews button follows the same zero-ratings rule as the rating bar and
                    // opens the same reviews fragment.
                    if (_cCampground.RatingsCount == 0)
                    {
                        btnReviews.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        btnReviews.Visibility = ViewStates.Visible;
                        btnReviews.Click += delegate
                        {
                            #region Display Review Screen

                            LoadFragment(new CampReviewsFragment(_iCampgroundID));

                            #endregion
                        };
                    }
                }

                #endregion

                #region Display Local Activities Button

                Button btnActivitiesLocal = _vView.FindViewById<Button>(Resource.Id.detailsActivityLocalBtn);
                if (btnActivitiesOnSite != null)
                {
                    // Same pattern as on-site activities, but counted and listed with the Local
                    // list type.
                    if (_cCampground.ActivityLocalCount == 0)
                    {
                        btnActivitiesLocal.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        btnActivitiesLocal.Visibility = ViewStates.Visible;
                        btnActivitiesLocal.Click += delegate
                        {
                            this.LoadFragment(new CampActivitiesFragment(_iCampgroundID, CampActivitiesFragment.ListTypes.Local));
                        };
                    }
                }

                #endregion

                #region Display Local Attractions Button
                
                Button btnAttractions = _vView.FindViewById<Button>(Resource.Id.detailsAttractionsBtn);
                if (btnAttractions != null)
                {
                    // Shown only when the campground has attractions.
                    if (_cCampground.AttractionCount == 0)
                    {
                        btnAttractions.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        btnAttractions.Visibility = ViewStates.Visible;
                        btnAttractions.Click += delegate
                        {
                            this.LoadFragment(new CampAttractionsFragment(_iCampgroundID));
                        };
                    }
                }

                #endregion

                #region Add Remove Favorites

                Button btnAddFavorites = _vView.FindViewById<Button>(Resource.Id.detailFavoritesBtn);

                if (btnAddFavorites != null)
                {
                    Drawable imgFavorite = null;

                    // Favorites need stored preferences; when they are unavailable the button
                    // keeps the layout's default state and gets no handler.
                    if (cProfile.IsPreferencesAvailable)
                    {
                        // The top icon shows the current state: a filled star for a favorite, an
                        // outline star otherwise.
                        if (App.Current.Preferences.FavoriteExists(_iCampgroundID))
                        {
                            imgFavorite = Resources.GetDrawable(Resource.Drawable.ic_star);
                            btnAddFavorites.SetCompoundDrawablesWithIntrinsicBounds(null, imgFavorite, null, null);
                        }
                        else
                        {
                            imgFavorite = Resources.GetDrawable(Resource.Drawable.ic_star_outline);
                            btnAddFavorites.SetCompoundDrawablesWithIntrinsicBounds(null, imgFavorite, null, null);
                        }

                        btnAddFavorites.Visibility = ViewStates.Visible;

                        btnAddFavorites.Click += delegate
                        {
                            // Each tap re-reads the stored favorite state instead of trusting the
                            // icon, so repeated taps alternate between remove and add.
                            if (App.Current.Preferences.FavoriteExists(_iCampgroundID))
                            {
                                try
                                {
                                    App.Current.AnalyticsTracker.Send(new EventBuilder()
                                        .SetCategory("Campground Information")
                                        .SetAction("Remove Favorite")
                                        .SetLabel(_cCampground.Alias)
                                        .Build());
                                }
                                catch
                                {
                                    throw;
                                }
                                
                                // Removes the stored favorite first, then swaps the icon to the
                                // outline star and shows a toast.
                                App.Current.Preferences.DeleteFavoriteCampground(_iCampgroundID);

                                // Activity is null once the fragment is detached, and in that case
                                // the UI update is skipped.
                                if (base.Activity != null)
                                {
                                    Activity.RunOnUiThread(() =>
                                    {
                                        using (Drawable imgAddFavorite = Resources.GetDrawable(Resource.Drawable.ic_star_outline))
                                        {
                                            btnAddFavorites.SetCompoundDrawablesWithIntrinsicBounds(null, imgAddFavorite, null, null);
                                            Android.Widget.Toast.MakeText(Activity.ApplicationContext, GetString(Resource.String.removed_favorites_message), Android.Widget.ToastLength.Short).Show();
                                        }
                                    });
                                }
                            }
                            else
                            {
                                try
                                {
                                    App.Current.AnalyticsTracker.Send(new EventBuilder()
                                        .SetCategory("Campground Information")
                                        .SetAction("Add Favorite")
                                        .SetLabel(_cCampground.Alias)
                                        .Build());
                                }
                                catch
                                {
                                    throw;
                                }
                                
                                // save to prefrences
                                App.Current.Preferences.AddFavoriteCampground(_iCampgroundID);

                                if (base.Activity != null)
                                {
                                    Activity.RunOnUiThread(() =>
                                    {
                                        using (Drawable imgRemoveFavorite = Resources.GetDrawable(Resource.Drawable.ic_star))
                                        {
                                            btnAddFavorites.SetCompoundDrawablesWithIntrinsicBounds(null, imgRemoveFavorite, null, null);
                                            Android.Widget.Toast.MakeText(Activity.ApplicationContext, GetString(Resource.String.added_favorites_message), Android.Widget.ToastLength.Short).Show();
                                        }
                                    });
                                }
                            }
                        };
                    }
                }

                #endregion

                #region Display Hot Deals Screen Button
                
                Button btnHotDeals = _vView.FindViewById<Button>(Resource.Id.detailsHotDealsBtn);
                if (btnHotDeals != null)
                {
                    // Shown only when the campground has active web hot deals.
                    if (_cCampground.HotDealActiveWebCount == 0)
                    {
                        btnHotDeals.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        btnHotDeals.Visibility = ViewStates.Visible;
                        btnHotDeals.Click += delegate
                        {
                            this.LoadFragment(new CampHotDealsFragment(_iCampgroundID));
                        };
                    }
                }

                #endregion

                #region Display Events Screen Button

                Button btnEvents = _vView.FindViewById<Button>(Resource.Id.detailsEventBtn);
                if (btnEvents != null)
                {
                    // EventCampgroundCount is overwritten in InitializeData by counting
                    // campground-category events, so this check reflects the events actually
                    // returned.
                    if (_cCampground.EventCampgroundCount == 0)
                    {
                        btnEvents.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        btnEvents.Visibility = ViewStates.Visible;
                        btnEvents.Click += delegate
                        {
                            this.LoadFragment(new CampEventsFragment(_iCampgroundID));
                        };
                    }
                }

                #endregion

                #region Display Nerby Events Screen Button

                Button btnLocalEvents = _vView.FindViewById<Button>(Resource.Id.detailsLocalEventBtn);
                if (btnLocalEvents != null)
                {
                    // Uses the local-category event count computed in InitializeData.
                    if (_cCampground.EventLocalCount == 0)
                    {
                        btnLocalEvents.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        btnLocalEvents.Visibility = ViewStates.Visible;
                        btnLocalEvents.Click += delegate
                        {
                            this.LoadFragment(new CampLocalEventsFragment(_iCampgroundID));
                        };
                    }
                }

                #endregion

                #region Display News Screen Button
                
                Button btnNews = _vView.FindViewById<Button>(Resource.Id.detailsNewsBtn);
                if (btnNews != null)
                {
                    // Shown only when the campground has news items.
                    if (_cCampground.NewsCount == 0)
                    {
                        btnNews.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        btnNews.Visibility = ViewStates.Visible;
                        btnNews.Click += delegate
                        {
                            this.LoadFragment(new CampNewsFragment(_iCampgroundID));
                        };
                    }
                }

                #endregion

                #region Display Ammenities Screen Button
                
                Button btnAmmenities = _vView.FindViewById<Button>(Resource.Id.detailsAmenitiesBtn);
                if (btnAmmenities != null)
                {
                    // The amenities button is always made visible, with no count check.
                    btnAmmenities.Visibility = ViewStates.Visible;
                    btnAmmenities.Click += delegate
                    {
                        this.LoadFragment(new CampAmenitiesFragment(_iCampgroundID));
                    };
                }

                #endregion
 
                #region Display Campground Host Button
                
                Button btnHosts = _vView.FindViewById<Button>(Resource.Id.detailsHostsBtn);
                if (btnHosts != null)
                {
                    // Both a host object and a non-empty host description are needed; the host
                    // photo goes into the detail along with the description.
                    if (_cCampground.CampgroundHost != null && !string.IsNullOrEmpty(_cCampground.CampgroundHost.Description))
                    {
                        btnHosts.Visibility = ViewStates.Visible;
                        btnHosts.Click += delegate
                        {
                            FragmentTransaction ftTranaction = FragmentManager.BeginTransaction();

                            new CampDetailDialog(new CampDetail(_cCampground.Alias,
                                                                _cCampground.CampgroundID, 
                                                                "Campground Hosts", 
                                                                _cCampground.CampgroundHost.Description, 
                                                                _cCampground.CampgroundHost.Photo,
                                                                null, null, null))
                            .Show(ftTranaction, "HostsDetailDialog");
                        };
                    }
                    else
                    {
                        btnHosts.Visibility = ViewStates.Gone;
                    }
                }

                #endregion
                              
                #region Display Site Map Screen Button

                Button btnSiteMap = _vView.FindViewById<Button>(Resource.Id.detailsSiteMapBtn);
                if (btnSiteMap != null)
                {
                    // The button appears only when a site map image URL exists; the dialog gets
                    // that URL, a title such as "Pine Lake Site Map", and no description.
                    if (!string.IsNullOrEmpty(_cCampground.SiteMapImage))
                    {
                        btnSiteMap.Visibility = ViewStates.Visible;
                        btnSiteMap.Click += delegate
                        {
                            FragmentTransaction ftTranaction = FragmentManager.BeginTransaction();
                            CampImageDialog cImageDialog = new CampImageDialog();

                            // add the images and alias & position to the dialog object
                            Bundle dialogBundle = new Bundle();
                            dialogBundle.PutString("ImageUrl", _cCampground.SiteMapImage);
                            dialogBundle.PutString("Title", _cCampground.Name + " Site Map");
                            dialogBundle.PutString("Description", null);
                            dialogBundle.PutString("Alias", _cCampground.Alias);
                            cImageDialog.Arguments = dialogBundle;

                            cImageDialog.Show(ftTranaction, "SiteMapImageDialog");
                        };
                    }
                    else
                    {
                        btnSiteMap.Visibility = ViewStates.Gone;
                    }
                }

                #endregion

                #region Display General Information Screen Button
                
                Button btnGeneralInfo = _vView.FindViewById<Button>(Resource.Id.detailsGeneralBtn);
                if (btnGeneralInfo != null)
                {
                    // Shown only when the campground has general information entries.
                    if (_cCampground.GeneralInfoCount == 0)
                    {
                        btnGeneralInfo.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        btnGeneralInfo.Visibility = ViewStates.Visible;
                        btnGeneralInfo.Click += delegate
                        {
                            this.LoadFragment(new CampGeneralFragment(_iCampgroundID));
                        };
                    }
                }

                #endregion
                
                #region Recent Favorited Buttons

                LinearLayout cProfileButtons = _vView.FindViewById<LinearLayout>(Resource.Id.detailsProfileBtnLayout);

                if (cProfileButtons != null)
                {
                    // In dual-pane mode this row of list buttons is hidden entirely.
                    if (IsDualPane == true)
                    {
                        cProfileButtons.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        cProfileButtons.Visibility = ViewStates.Visible;

                        #region Recent Button

                        Button btnRecents = _vView.FindViewById<Button>(Resource.Id.detailsRecentsBtn);
                        if (btnRecents != null)
                        {
                            btnRecents.Click += delegate
                            {
                                try
                                {
                                    App.Current.AnalyticsTracker.Send(new EventBuilder()
                                        .SetCategory("Campground Information")
                                        .SetAction("Button Click: Recent")
                                        .SetLabel(_cCampground.Alias)
                                        .Build());
                                }
                                catch
                                {
                                    throw;
                                }
                                
                                // The list type is passed as the enum name string, "Recent" here,
                                // under the "ListType" key.
                                var localcampgrounds = new CampListFragment();
                                var aliasesBundle = new Bundle();
                                aliasesBundle.PutString("ListType", CampListFragment.ListTypes.Recent.ToString());
                                localcampgrounds.Arguments = aliasesBundle;

                                // Display Recent Camps
                                LoadFragment(localcampgrounds);
                            };
                        }

                        #endregion

                        #region Favorite Button

                        Button btnFavorites = _vView.FindViewById<Button>(Resource.Id.detailsFavoritesBtn);
                        if (btnFavorites != null)
                        {
                            btnFavorites.Click += delegate
                            {
                                try
                                {
                                    App.Current.AnalyticsTracker.Send(new EventBuilder()
                                        .SetCategory("Campground Information")
                                        .SetAction("Button Click: Favorites")
                                        .SetLabel(_cCampground.Alias)
                                        .Build());
                                }
                                catch
                                {
                                    throw;
                                }

                                // Same pattern as the recent button, with the "Favorite" list
                                // type.
                                var favoriteCampgrounds = new CampListFragment();
                                var aliasesBundle = new Bundle();
                                aliasesBundle.PutString("ListType", CampListFragment.ListTypes.Favorite.ToString());
                                favoriteCampgrounds.Arguments = aliasesBundle;

                                // Display Favorite Camps
                                LoadFragment(favoriteCampgrounds);
                            };
                        }

                        #endregion
                    }
                }

                #endregion

                #endregion
            }
            else
            {
                // Fallback layout used when no campground was loaded; in that case no handlers are
                // attached and the scroll view is not set.
                _vView = iInflater.Inflate(Resource.Layout.CampgroundDetailsNone, vgContainer, false);
            }

            #endregion

            return _vView;
        }
        /// <summary>
        /// The ID is always saved so that a fragment rebuilt through the parameterless constructor
        /// can reload the same campground; scroll offsets are saved only when the details layout
        /// exists.
        /// </summary>
        public override void OnSaveInstanceState(Bundle bOutState)
        {
            bOutState.PutInt("CampgroundID", _iCampgroundID);

            if (_svScrollView != null)
            {
                bOutState.PutInt("ScrollPositionX", _svScrollView.ScrollX);
                bOutState.PutInt("ScrollPositionY", _svScrollView.ScrollY);
            }

            base.OnSaveInstanceState(bOutState);
        }
        /// <summary>
        /// Copies the saved offsets into the fields for OnResume to apply; missing keys read as 0,
        /// which means the top of the view.
        /// </summary>
        public override void OnViewStateRestored(Bundle bSavedInstanceState)
        {
            base.OnViewStateRestored(bSavedInstanceState);

            // restore scroll position
            if (bSavedInstanceState != null)
            {
                _iViewX = bSavedInstanceState.GetInt("ScrollPositionX");
                _iViewY = bSavedInstanceState.GetInt("ScrollPositionY");
            }
        }
        /// <summary>
        /// Adds a Share item with ID 10; that number must match SHARE_ACTION in
        /// OnOptionsItemSelected.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu mMenu, MenuInflater miInflater)
        {
            base.OnCreateOptionsMenu(mMenu, miInflater);
            
            var shareItem = mMenu.Add(0, 10, 1, "Share");
            shareItem.SetIcon(Resource.Drawable.ab_share4);
            shareItem.SetShowAsAction(ShowAsAction.IfRoom);
        }
        public override bool OnOptionsItemSelected(IMenuItem miItem)
        {
            const int SHARE_ACTION = 10;

            switch (miItem.ItemId)
            {
                case SHARE_ACTION:
                    
                    // Without a loaded campground, the break hands the item to the base class
                    // instead of sharing.
                    if (_cCampground == null)
                        break;

                    string sMessage;
                    
                    // The shared text is the campground's public page address, built from its
                    // alias.
                    sMessage = "https://campgrounds-directory.example/campgrounds/" + _cCampground.Alias;

                    // A plain-text send intent goes through a chooser so the user picks the target
                    // app.
                    Intent intentShare = new Intent(Intent.ActionSend);
                    intentShare.SetType("text/plain");
                    intentShare.PutExtra(Intent.ExtraText, sMessage);
                    Activity.StartActivity(Intent.CreateChooser(intentShare, "Share Campground"));

                    return true;
            }

            // Any item other than Share, or Share with no campground, goes to the base
            // implementation.
            return base.OnOptionsItemSelected(miItem);
        }

        // Public Methods (3) 

        public override void OnCreate(Bundle bSavedInstanceState)
        {
            base.OnCreate(bSavedInstanceState);
            // Without this call, OnCreateOptionsMenu would not be called for the fragment and the
            // Share item would never appear.
            SetHasOptionsMenu(true);
            
            // Saved state supplies the ID only when the constructor did not, so a
            // constructor-given ID takes precedence.
            if (bSavedInstanceState != null && _iCampgroundID == 0)
            {
                _iCampgroundID = bSavedInstanceState.GetInt("CampgroundID");
            }

            // Load Results
            InitializeData();
        }
        public override void OnResume()
        {
            base.OnResume();

            // The activity title is reset to the app name each time this screen returns to the
            // foreground.
            Activity.SetTitle(Resource.String.app_name);

            if (_svScrollView != null)
            {
                // Post defers the scroll until after the view has been laid out; the Thread object
                // serves only as the runnable passed to Post, so its body runs on the UI thread
                // rather than on a new thread.
                _svScrollView.Post(new Java.Lang.Thread(() => _svScrollView.ScrollTo(_iViewX, _iViewY)));
            }
        }
        public override void OnPause()
        {
            base.OnPause();

            if (_svScrollView != null)
            {
                // Captures the offsets on pause so that returning from a fragment opened here
                // restores the same place.
                _iViewX = _svScrollView.ScrollX;
                _iViewY = _svScrollView.ScrollY;
            }
        }

        // Private Methods (2) 

        private void InitializeData()
        {
            #region Load Data
            
            // Runs on every OnCreate, including recreation; with an ID of 0 it leaves every field
            // null.
            if (_iCampgroundID != 0)
            {
                // load preferences and campground information
                ContentProfile cProfile = new ContentProfileFactory().Construct();

                if (cProfile.IsDataAvailable == true)
                {
                    // The business object is built from the same profile that reported data
                    // availability.
                    _cCampgroundsBLL = new CampgroundsBLL(cProfile);
                    _cCampground = _cCampgroundsBLL.GetCampground(_iCampgroundID);
                    
                    if (_cCampground != null)
                    {
                        // Each successful load adds the campground to the recents list when
                        // preferences are available.
                        if (cProfile.IsPreferencesAvailable)
                        {
                            App.Current.Preferences.UpdateContentProfile(cProfile);
                            App.Current.Preferences.AddRecentCampground(Convert.ToInt32(_cCampground.CampgroundID));
                        }

                        // The event counts are overwritten by counting the events returned for
                        // each category, so the events buttons match what those screens will list.
                        _cCampground.EventCampgroundCount = _cCampgroundsBLL.GetCampgroundEvents(_iCampgroundID, Event.CategoryTypes.Campground).Count();
                        _cCampground.EventLocalCount = _cCampgroundsBLL.GetCampgroundEvents(_iCampgroundID, Event.CategoryTypes.Local).Count();
                        
                        // Cover photos are preferred; only when there are none does the code fall
                        // back to photos from an album.
                        if (_cCampground.CoverPhotoCount > 0)
                        {
                            // Load the campground photos
                            _lCoverPhotos = _cCampgroundsBLL.GetCampgroundCoverPhotos(_iCampgroundID);
                        }
                        else if (_cCampground.PhotoAlbumCount > 0)
                        {
                            // The list is created empty before the album lookup, so a missing
                            // album leaves an empty list and the gallery is hidden.
                            _lCoverPhotos = new List<CoverPhoto>();

                            // get all albums for campground
                            string sPhotoAlbumID = _cCampgroundsBLL.GetCampgroundPhotoAlbums(_iCampgroundID)
                                                                   .Where(p => p.Name == "Our RENVEDOR")
                                                                   .FirstOrDefault()
                                                                   ?.PhotoAlbumID;
                            
                            if (!string.IsNullOrEmpty(sPhotoAlbumID))
                            {
                                List<Photo> lPhotoAlbums = _cCampgroundsBLL.GetCampgroundPhotosByPhotoAlbum(_iCampgroundID, sPhotoAlbumID);
                                
                                // Reduce total count to 5
                                if (lPhotoAlbums.Count > 5)
                                {
                                    lPhotoAlbums.RemoveRange(5, lPhotoAlbums.Count - 5);
                                }
                                
                                // display cover photo drawing
                                CoverPhoto cCoverPhoto = null;

                                // Each photo becomes a CoverPhoto carrying only its Url, as
                                // ImageUrl, and its Title.
                                foreach (Photo album in lPhotoAlbums)
                                {
                                    cCoverPhoto = new CoverPhoto();
                                    cCoverPhoto.ImageUrl = album.Url;
                                    cCoverPhoto.Title = album.Title;

                                    _lCoverPhotos.Add(cCoverPhoto);
                                }
                            }
                        }
                    }
                }
            }
            
            #endregion
        }

        /// <summary>
        /// Walks the tree depth-first: it clears the background drawable's callback, recurses into
        /// each child, then empties the group.
        /// </summary>
        private void UnbindDrawables(View vView)
        {
            if (vView.Background != null)
            {
                vView.Background.SetCallback(null);
            }

            if (vView is ViewGroup)
            {
                // Children are removed only after this loop finishes, so the index walk sees a
                // stable child list.
                for (int i = 0; i < ((ViewGroup)vView).ChildCount; i++)
                {
                    UnbindDrawables(((ViewGroup)vView).GetChildAt(i));
                }

                try
                {
                    // AdapterView does not support RemoveAllViews and throws if it is called, so
                    // its children stay attached and are handled by its adapter.
                    if (vView is AdapterView == false)
                    {
                        ((ViewGroup)vView).RemoveAllViews();
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        #endregion Methods
    }
}
