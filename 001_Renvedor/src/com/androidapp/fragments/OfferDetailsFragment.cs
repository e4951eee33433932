/*
 * Shows the details of one coupon and lets the user redeem it. OnCreate fetches the coupon
 * synchronously from ObveTiaBLL, using the first stored VkrAccount card number and the current
 * location. OnCreateView binds that coupon to the layout and appends one inflated row per coupon
 * location. When more than one account exists, a spinner switches the active account and refetches
 * the coupon on a worker thread. The redeem button opens a confirmation dialog that leads to
 * either an in-store redemption, which opens OfferRedeemFragment, or an email redemption that only
 * reports through a toast. Fields shared with worker threads reach the UI through RunOnUiThread,
 * and only while Activity is non-null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Preferences;
using Renvedor.Mobile.Models;
using Renvedor.Mobile.Helpers;
using Renvedor.Mobile.AL.Factories;
using Android.Graphics;
using System.IO;
using Renvedor.Mobile.AL;
using Renvedor.Mobile.AL.Offers;
using Android.Net;
using System.Threading;
using UrlImageViewHelper;

namespace Renvedor.AndroidApp
{
    /// <summary>
    /// The coupon ID must be known before OnCreate runs. It comes either from the int constructor
    /// or from the "CouponID" entry of the saved-state bundle. If it is still null, OnCreate's read
    /// of _iCouponID.Value throws InvalidOperationException.
    /// </summary>
    public class OfferDetailsFragment : FragmentBase
    {

        #region | Pulic Properties |

        public OfferCouponLocationListAdapter OfferCouponLocationListAdapter
        {
            get { return _oAdapter; }
        }

        #endregion

        #region | Private Attributes|

        /// <summary>
        /// Nullable so that OnCreate can tell whether the constructor already supplied an ID. Only
        /// when it is null does OnCreate fall back to the saved bundle.
        /// </summary>
        private int? _iCouponID = null;
        /// <summary>
        /// OnCreate assigns this before the view exists, and the spinner handler's worker thread
        /// later replaces it. OnCreateView dereferences it without null checks, so it must hold a
        /// coupon by the time the view is built.
        /// </summary>
        private Coupon _cCoupon = null;
        private View _vView = null;
        private ProgressBar _pbProgressBar = null;
        /// <summary>
        /// Loaded once in OnCreate from the stored preferences. Spinner positions follow this
        /// list's order, and the redeem click handler checks its Count.
        /// </summary>
        private List<VkrAccount> _lAccounts = null;
        /// <summary>
        /// The account whose card number and redeem token are used for refetching and redeeming. It
        /// starts as the first stored account and is changed by the spinner.
        /// </summary>
        private VkrAccount _vAccount = null;
        private Button _btnRedeemType = null;
        /// <summary>
        /// Kept as a field, unlike most other views, because the spinner refresh rewrites its
        /// "Valid Thru" text after the coupon is refetched.
        /// </summary>
        private TextView _tvValidUntil = null;
        private OfferCouponLocationListAdapter _oAdapter;

        #endregion

        #region | Public Attributes|

        /// <summary>
        /// Set only by the int constructor: Miles by default, or Kilometers when stored preferences
        /// exist and their Unit is Metric.
        /// </summary>
        public DistanceType _dtDistanceType;

        #endregion

        #region | Constructors |

        /// <summary>
        /// Parameterless form that Android uses when it re-creates the fragment. It leaves
        /// _iCouponID null, so OnCreate must then find the ID in the saved bundle, and it does not
        /// set _dtDistanceType.
        /// </summary>
        public OfferDetailsFragment()
            : base()
        {
        }

        /// <summary>
        /// Stores the coupon ID and picks the distance unit from the saved content profile.
        /// Example: preferences available with Unit Metric gives Kilometers; no preferences, or any
        /// other unit, leaves Miles.
        /// </summary>
        public OfferDetailsFragment(int iCouponID)
            : base()
        {
            this._iCouponID = iCouponID;


            //Get saved distance unit
            ContentProfile cProfile = (new ContentProfileFactory().Construct());
             _dtDistanceType = DistanceType.Miles;

            if (cProfile.IsPreferencesAvailable == true)
            {

                // The freshly built profile is handed to the app preferences before
                // GetUserPreferences is read on the next line, so the unit check sees that
                // profile.
                App.Current.Preferences.UpdateContentProfile(cProfile);

                if (App.Current.Preferences.GetUserPreferences().Unit == UserPreference.Units.Metric)
                {
                    _dtDistanceType = DistanceType.Kilometers;
                }
            }
        }

        #endregion

        #region | Fragment-Cycle Methods |

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Restores the ID only when the constructor did not supply one. Bundle.GetInt returns
            // 0 if the "CouponID" key was never written.
            if (savedInstanceState != null && this._iCouponID == null)
            {
                this._iCouponID = savedInstanceState.GetInt("CouponID");
            }

            _lAccounts = App.Current.Preferences.GetVkrAccounts();
            // A null or empty account list leaves _vAccount null. The redeem paths and the spinner
            // handler later read _vAccount.CardNumber.
            if ((_lAccounts != null) && (_lAccounts.Count > 0))
            {
                _vAccount = _lAccounts[0];
            }

            // With no location fix, both coordinates fall back to 0, and the coupon is requested
            // for position 0,0.
            double dLatitude = (App.Current.LocationService.Location != null ? App.Current.LocationService.Location.Latitude : 0);
            double dLongitude = (App.Current.LocationService.Location != null ? App.Current.LocationService.Location.Longitude : 0);
            // Null when there are no stored accounts, so GetCoupon is then called without a card
            // number.
            string sCardNumber = (_lAccounts != null && _lAccounts.Count > 0 ? _lAccounts[0].CardNumber : null);


            ObveTiaBLL bll = new ObveTiaBLL(new DeviceProfileFactory());
            // Runs on the thread that calls OnCreate, so OnCreateView always sees the coupon this
            // call returned.
            _cCoupon = bll.GetCoupon(sCardNumber, this._iCouponID.Value, dLatitude, dLongitude);
        }

        /// <summary>
        /// Inflates the layout, works out dual-pane mode, binds every coupon field, builds the
        /// location rows and wires the redeem button. Most views are null-checked, because the
        /// layout may lack some of them.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _vView = inflater.Inflate(Resource.Layout.OffersDetailsFragment, container, false);

            View vDetailsFrag = Activity.FindViewById(Resource.Id.ActOfferDetails_frgOfferDetails);
            // Dual-pane means the activity contains a visible details container. RedeemMobileOffer
            // uses this flag to choose between LoadSecondaryFragment and LoadMainFragment.
            this.IsDualPane = (vDetailsFrag != null) && (vDetailsFrag.Visibility == Android.Views.ViewStates.Visible);

            // Example: coupon 42 is reported as "Offer Details : 42".
            this.AnalyticsScreenName = "Offer Details : " + (_iCouponID);

            _pbProgressBar = _vView.FindViewById<ProgressBar>(Resource.Id.OfferDetailsFragment_pbOfferDetails);
            _btnRedeemType = _vView.FindViewById<Button>(Resource.Id.OfferDetailsFragment_btnRedeemType);
            _tvValidUntil = _vView.FindViewById<TextView>(Resource.Id.OfferDetailsFragment_tvValidUntil);
            TextView _tvOfferText = _vView.FindViewById<TextView>(Resource.Id.OfferDetailsFragment_tvOfferText);
            TextView _tvLocationLabel = _vView.FindViewById<TextView>(Resource.Id.OfferDetailsFragment_tvLocationLabel);
            TextView _tvExpirationText = _vView.FindViewById<TextView>(Resource.Id.OfferDetailsFragment_tvExpirationText);
            TextView _tvExpirationLabel = _vView.FindViewById<TextView>(Resource.Id.OfferDetailsFragment_tvExpirationLabel);
            View viewHorizontalRule = _vView.FindViewById<View>(Resource.Id.OfferDetailsFragment_vHorizontalRule);
            ImageView _ivPreview = _vView.FindViewById<ImageView>(Resource.Id.OfferDetailsFragment_ivPreview);
            TextView _tvClient = _vView.FindViewById<TextView>(Resource.Id.OfferDetailsFragment_tvClient);
            TextView _tvClientLabel = _vView.FindViewById<TextView>(Resource.Id.OfferDetailsFragment_tvClientLabel);
            ListView _listNavigationView = _vView.FindViewById<ListView>(Android.Resource.Id.List);
            Android.Widget.Spinner sSpinner = _vView.FindViewById<Android.Widget.Spinner>(Resource.Id.OfferDetailsFragment_SpinnerVkrKard);

            // The card spinner appears only with two or more accounts. With one account or none it
            // is removed from the layout, and _vAccount keeps the first account.
            if (_lAccounts != null && _lAccounts.Count > 1)
            {
                sSpinner.Visibility = ViewStates.Visible;
                sSpinner.ItemSelected += SVkrAccountSpinner_ItemSelected;

                // Card numbers are listed in the same order as _lAccounts. The selection handler
                // maps a choice back to an account by case-insensitive card number, not by
                // position.
                List<string> lCardNumbers = _lAccounts.Select<VkrAccount, string>(s => s.CardNumber).ToList();
                ArrayAdapter<string> aArrayAdapter = new ArrayAdapter<string>(this.Activity, Android.Resource.Layout.SimpleSpinnerItem, lCardNumbers);
                aArrayAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                sSpinner.Adapter = aArrayAdapter;
            }
            else
            {
                sSpinner.Visibility = ViewStates.Gone;
            }

            // Locations are not shown in this ListView but in the LinearLayout container filled
            // further down. This block only hides the list and the label when there is nothing to
            // show.
            if (_listNavigationView != null)
            {
                //No coupon locations found
                if (_cCoupon.CouponLocations == null || _cCoupon.CouponLocations.Count == 0)
                {
                    //Hide list and location label
                    _listNavigationView.Visibility = ViewStates.Gone;

                    if (_tvLocationLabel != null)
                    {
                        _tvLocationLabel.Visibility = ViewStates.Gone;
                    }
                }
            }

            if (_btnRedeemType != null)
            {
                // Remaining coupons are NumberOfCoupons minus NumberOfRedemptions. Example: 10 - 4
                // = 6 shows the button, while 5 - 5 = 0 hides it.
                if ((_cCoupon.NumberOfCoupons - _cCoupon.NumberOfRedemptions) > 0)
                {
                    _btnRedeemType.Visibility = ViewStates.Visible;
                }
                else
                {
                    _btnRedeemType.Visibility = ViewStates.Gone;
                }

                _btnRedeemType.Text = _cCoupon.OfferType;

                // OfferType is compared after ToLower, so "Mobile" and "MOBILE" both select the
                // mobile label. Any other value, including an empty string, selects the normal
                // label.
                if (_cCoupon.OfferType.ToLower() == "mobile")
                {
                    _btnRedeemType.SetText(Resource.String.Offers_OfferDetails_btnOfferType_Value_Mobile);
                }
                else
                {
                    _btnRedeemType.SetText(Resource.String.Offers_OfferDetails_btnOfferType_Value_Normal);
                }
            }

            if (_ivPreview != null)
            {
                if (_cCoupon.OfferType.ToLower() == "mobile")
                {
                    _ivPreview.SetImageResource(Resource.Drawable.mobile_coupon);
                }
                else
                {
                    _ivPreview.SetImageResource(Resource.Drawable.normal_coupon);
                }
            }

            if (_tvClient != null && _tvClientLabel != null)
            {
                // A mobile offer shows the client label and hides the client text; every other
                // type does the reverse.
                if (_cCoupon.OfferType.ToLower() == "mobile")
                {
                    _tvClient.Visibility = ViewStates.Gone;
                    _tvClientLabel.Visibility = ViewStates.Visible;
                }
                else
                {
                    _tvClient.Visibility = ViewStates.Visible;
                    _tvClientLabel.Visibility = ViewStates.Gone;
                }
            }

            if (_tvOfferText != null)
            {
                _tvOfferText.Text = _cCoupon.OfferText;
            }

            if (_tvValidUntil != null)
            {
                // Example: 10 coupons with 4 redemptions gives "Valid Thru <ValidTo> | 6
                // Remaining", where the date text comes from ValidTo's own ToString.
                _tvValidUntil.Text = "Valid Thru " + _cCoupon.ValidTo + " | " + (_cCoupon.NumberOfCoupons - _cCoupon.NumberOfRedemptions) + " Remaining";
            }

            if (_tvExpirationText != null)
            {
                // When both restrictions and disclaimer are blank, the text, its label and the
                // horizontal rule are all hidden together.
                if (string.IsNullOrWhiteSpace(_cCoupon.Restrictions) == true && string.IsNullOrWhiteSpace(_cCoupon.Disclaimer) == true)
                {
                    _tvExpirationText.Visibility = ViewStates.Gone;
                    _tvExpirationLabel.Visibility = ViewStates.Gone;
                    viewHorizontalRule.Visibility = ViewStates.Gone;
                }
                else
                {
                    _tvExpirationText.Visibility = ViewStates.Visible;
                    _tvExpirationLabel.Visibility = ViewStates.Visible;
                    viewHorizontalRule.Visibility = ViewStates.Visible;

                    // Example: restrictions "A" and disclaimer "B" give "A", a blank line, then
                    // "B". Blank restrictions give only the disclaimer, with no leading blank
                    // lines.
                    _tvExpirationText.Text = _cCoupon.Restrictions + (!string.IsNullOrWhiteSpace(_cCoupon.Restrictions) ? "\n\n" : "") + _cCoupon.Disclaimer;
                }
            }

            if (_tvLocationLabel != null)
            {
                // Example: one location gives the singular sentence, three give "Redeemable at
                // these 3 locations:", and null or zero clear and hide the label.
                if (_cCoupon.CouponLocations != null && _cCoupon.CouponLocations.Count == 1)
                {
                    _tvLocationLabel.Visibility = ViewStates.Visible;
                    _tvLocationLabel.Text = "Redeemable at the following location:";
                }
                else if (_cCoupon.CouponLocations != null && _cCoupon.CouponLocations.Count > 1)
                {
                    _tvLocationLabel.Visibility = ViewStates.Visible;
                    _tvLocationLabel.Text = "Redeemable at these " + _cCoupon.CouponLocations.Count + " locations:";
                }
                else
                {
                    _tvLocationLabel.Text = "";
                    _tvLocationLabel.Visibility = ViewStates.Gone;
                }
            }

           LinearLayout layout_container = _vView.FindViewById<LinearLayout>(Resource.Id.offerdetailsfragment_listnavigation_container);

           // Each location becomes its own inflated view, appended in list order. No view is
           // recycled, so the layout holds exactly as many rows as there are locations.
           if (layout_container != null && _cCoupon.CouponLocations != null)
           {
               foreach (Location lLocation in _cCoupon.CouponLocations)
               {
                   View vView = this.GetNavigationViewItem(lLocation, inflater);
                   layout_container.AddView(vView);

               }
           }

      

            // With a single account, redemption starts at once. With several, the stored accounts
            // are read again and redemption proceeds only if that fresh list is non-empty. With no
            // accounts the click does nothing.
            _btnRedeemType.Click += (sender, e) =>
            {
                if (_lAccounts.Count > 0)
                {
                    if (_lAccounts.Count > 1)
                    {
                        List<VkrAccount> lRefreshedAccounts = App.Current.Preferences.GetVkrAccounts();

                        if (lRefreshedAccounts != null && lRefreshedAccounts.Count > 0)
                        {
                            RedeemCoupon();
                        }
                    }
                    else
                    {
                        RedeemCoupon();
                    }
                }
            };
            return _vView;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
        }

        public override void OnStart()
        {
            base.OnStart();
        }

        /// <summary>
        /// Resolves the selected card number back to an account, comparing case-insensitively and
        /// falling back to the first account. It then refetches the coupon for that card off the UI
        /// thread.
        /// </summary>
        private void SVkrAccountSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Spinner spinner = (Spinner)sender;
            string sCardNumber = spinner.GetItemAtPosition(e.Position).ToString();
            VkrAccount vkrAccount = _lAccounts.Find(x => x.CardNumber.ToLower() == sCardNumber.ToLower());

            if (vkrAccount != null)
            {
                _vAccount = vkrAccount;
            }
            else
            {
                _vAccount = _lAccounts[0];
            }

            // The location is captured on the UI thread before the worker starts. If there is no
            // fix, 0,0 is sent, as in OnCreate.
            double dLat = (App.Current.LocationService.Location != null ? App.Current.LocationService.Location.Latitude : 0);
            double dLong = (App.Current.LocationService.Location != null ? App.Current.LocationService.Location.Longitude : 0);


            // The worker shows the progress bar, fetches, refreshes the remaining count and the
            // button, then hides the bar. Each UI step is posted separately and is skipped if the
            // fragment is no longer attached to an activity.
            Thread threadRefreshMpid = new Thread(() =>
            {
                if (this.Activity != null)
                {
                    this.Activity.RunOnUiThread(() =>
                    {
                        if (_pbProgressBar != null)
                        {
                            _pbProgressBar.Visibility = ViewStates.Visible;
                        }
                    });
                }

                ObveTiaBLL bll = new ObveTiaBLL(new DeviceProfileFactory());
                // Overwrites the shared coupon field from the worker thread. The UI lambdas below
                // read the field when they run, not a local copy.
                _cCoupon = bll.GetCoupon(_vAccount.CardNumber, (int)this._iCouponID, dLat, dLong);

                if (this.Activity != null)
                {
                    this.Activity.RunOnUiThread(() =>
                    {
                        // A null result leaves the previously shown "Valid Thru" text and button
                        // state as they were.
                        if (_cCoupon != null)
                        {
                            if (_tvValidUntil != null)
                            {
                                _tvValidUntil.Text = "Valid Thru " + _cCoupon.ValidTo + " | " + (_cCoupon.NumberOfCoupons - _cCoupon.NumberOfRedemptions) + " Remaining";
                            }
                        }

                        if (_btnRedeemType != null && _cCoupon != null)
                        {
                            // Same rule as in OnCreateView: a remaining count of zero or less
                            // hides the redeem button, and anything above zero shows it.
                            if ((_cCoupon.NumberOfCoupons - _cCoupon.NumberOfRedemptions) <= 0)
                            {
                                _btnRedeemType.Visibility = ViewStates.Gone;
                            }
                            else
                            {
                                _btnRedeemType.Visibility = ViewStates.Visible;
                            }
                        }
                    });
                }

                if (this.Activity != null)
                {
                    this.Activity.RunOnUiThread(() =>
                    {
                        if (_pbProgressBar != null)
                        {
                            _pbProgressBar.Visibility = ViewStates.Gone;
                        }
                    });
                }
            });
            threadRefreshMpid.Start();
        }

        /// <summary>
        /// Creates the redeem fragment up front with the coupon ID and card number. Nothing happens
        /// unless the content profile reports stored preferences. The token lookup, the redemption
        /// and all feedback then run on a new thread.
        /// </summary>
        private void RedeemMobileOffer()
        {
            OfferRedeemFragment fFragment = new OfferRedeemFragment(_cCoupon.CouponID, _vAccount.CardNumber);

            Bundle bArguments = new Bundle();


            // The device profile is built on the calling thread; its HasConnection flag is read
            // later inside the worker.
            DeviceProfile dpProfile = new Mobile.AL.Factories.DeviceProfileFactory().Construct();

            //Pull from local Settings profile
            if (new Mobile.AL.Factories.ContentProfileFactory().Construct().IsPreferencesAvailable == true)
            {
                Thread threadRedemption = new Thread(() =>
                {
                    double dLat = (App.Current.LocationService.Location != null ? App.Current.LocationService.Location.Latitude : 0);
                    double dLong = (App.Current.LocationService.Location != null ? App.Current.LocationService.Location.Longitude : 0);

                    ObveTiaBLL bll = new ObveTiaBLL(new DeviceProfileFactory());

                    if (dpProfile.HasConnection == true)
                    {
                        string sToken = "";
                        if (this.Activity != null)
                        {
                            this.Activity.RunOnUiThread(() =>
                            {
                                if (_pbProgressBar != null)
                                {
                                    _pbProgressBar.Visibility = ViewStates.Visible;
                                }
                            });
                        }

                        // The redeem token is cached on the account. If none is stored yet, one is
                        // requested with the card number and password, written to the account and
                        // persisted with UpdateVkrAccount, so later redemptions reuse it.
                        if (string.IsNullOrEmpty(_vAccount.ObveTiaRedeemToken))
                        {
                            RedeemToken rToken = bll.GetRedeemToken(_vAccount.CardNumber, _vAccount.Password);
                            sToken = rToken.TokenID;
                            _vAccount.ObveTiaRedeemToken = sToken;
                            App.Current.Preferences.UpdateVkrAccount(_vAccount);
                        }
                        else
                        {
                            sToken = _vAccount.ObveTiaRedeemToken;
                        }

                        Redemption rRedemption = null;
                        try
                        {
                            // Any exception from RedeemCoupon is caught and leaves rRedemption
                            // null, which leads to the generic failure toast below.
                            rRedemption = bll.RedeemCoupon(sToken, _iCouponID.Value, dLat, dLong);
                        }
                        catch (Exception)
                        {

                        }

                        if (rRedemption != null)
                        {
                            // On success, the coupon ID and card number go into the arguments
                            // under "CouponID" and "VkrNumber". The redeem fragment then opens in
                            // the secondary pane in dual-pane layouts, or replaces the main
                            // fragment otherwise.
                            if (rRedemption.Status == true)
                            {
                                bArguments.PutInt("CouponID", _cCoupon.CouponID);
                                bArguments.PutString("VkrNumber", _vAccount.CardNumber);

                                

                                fFragment.Arguments = bArguments;

                                if (this.IsDualPane)
                                {
                                    LoadSecondaryFragment(fFragment);
                                }
                                else
                                {
                                    LoadMainFragment(fFragment);
                                }

                            }
                            else
                            {
                                // A redemption with Status false shows the ErrorMessage returned
                                // in that Redemption object.
                                if (this.Activity != null)
                                {
                                    this.Activity.RunOnUiThread(() =>
                                    {
                                        Toast.MakeText(Activity, rRedemption.ErrorMessage, ToastLength.Long).Show();
                                    });
                                }
                            }
                        }
                        else
                        {
                            if (this.Activity != null)
                            {
                                this.Activity.RunOnUiThread(() =>
                                {
                                    Toast.MakeText(Activity, Activity.GetString(Resource.String.Offers_OfferDetails_RedeemMobileOffer_Error_Failed), ToastLength.Long).Show();
                                });
                            }
                        }
                    }
                    else
                    {
                        // Without a connection, no token or redemption call is made; only the
                        // connection error toast is shown.
                        if (this.Activity != null)
                        {
                            this.Activity.RunOnUiThread(() =>
                            {
                                Toast.MakeText(Activity, Activity.GetString(Resource.String.Error_Deselect_HasConnection), ToastLength.Long).Show();
                            });
                        }
                    }

                    // The progress bar is hidden after whichever branch ran, including the
                    // no-connection branch, where it was never shown.
                    if (this.Activity != null)
                    {
                        this.Activity.RunOnUiThread(() =>
                        {
                            if (_pbProgressBar != null)
                            {
                                _pbProgressBar.Visibility = ViewStates.Gone;
                            }
                        });
                    }
                });
                threadRedemption.Start();
            }

        }


        /// <summary>
        /// Follows the same steps as RedeemMobileOffer: the preferences check, the worker thread,
        /// the connection check and token caching. It calls EmailCoupon instead, and reports
        /// success as well as failure only through toasts.
        /// </summary>
        private void RedeemEmailOffer()
        {
            OfferRedeemFragment fFragment = new OfferRedeemFragment(_cCoupon.CouponID, _vAccount.CardNumber);

            Bundle bArguments = new Bundle();


            DeviceProfile dpProfile = new Mobile.AL.Factories.DeviceProfileFactory().Construct();

            //Pull from local Settings profile
            if (new Mobile.AL.Factories.ContentProfileFactory().Construct().IsPreferencesAvailable == true)
            {
                Thread threadRedemption = new Thread(() =>
                {
                    double dLat = (App.Current.LocationService.Location != null ? App.Current.LocationService.Location.Latitude : 0);
                    double dLong = (App.Current.LocationService.Location != null ? App.Current.LocationService.Location.Longitude : 0);

                    ObveTiaBLL bll = new ObveTiaBLL(new DeviceProfileFactory());

                    if (dpProfile.HasConnection == true)
                    {
                        if (this.Activity != null)
                        {
                            this.Activity.RunOnUiThread(() =>
                            {
                                if (_pbProgressBar != null)
                                {
                                    _pbProgressBar.Visibility = ViewStates.Visible;
                                }
                            });
                        }
                        string sToken= "";
                        // The token is reused or fetched and persisted exactly as in
                        // RedeemMobileOffer, so both paths share one stored token per account.
                        if (string.IsNullOrEmpty(_vAccount.ObveTiaRedeemToken))
                        {
                            RedeemToken rToken = bll.GetRedeemToken(_vAccount.CardNumber, _vAccount.Password);
                            sToken = rToken.TokenID;
                            _vAccount.ObveTiaRedeemToken = sToken;
                            App.Current.Preferences.UpdateVkrAccount(_vAccount);
                        }
                        else
                        {
                            sToken = _vAccount.ObveTiaRedeemToken;
                        }


                        Redemption rRedemption = null;
                        try
                        {
                            // Exceptions are swallowed here too, so a failed call ends in the
                            // email failure toast rather than reaching the thread.
                            rRedemption = bll.EmailCoupon(sToken, _iCouponID.Value, dLat, dLong);
                        }
                        catch (Exception)
                        {
                        }

                        if (rRedemption != null)
                        {
                            if (rRedemption.Status == true)
                            {
                                if (this.Activity != null)
                                {
                                    this.Activity.RunOnUiThread(() =>
                                    {
                                        Toast.MakeText(Activity, Activity.GetString(Resource.String.Offers_OfferDetails_RedeemEmailOffer_Success), ToastLength.Long).Show();
                                    });
                                }
                            }
                            else
                            {
                                if (this.Activity != null)
                                {
                                    this.Activity.RunOnUiThread(() =>
                                    {
                                        Toast.MakeText(Activity, rRedemption.ErrorMessage, ToastLength.Long).Show();
                                    });
                                }
                            }
                        }
                        else
                        {
                            if (this.Activity != null)
                            {
                                this.Activity.RunOnUiThread(() =>
                                {
                                    Toast.MakeText(Activity, Activity.GetString(Resource.String.Offers_OfferDetails_RedeemEmailOffer_Error_Failed), ToastLength.Long).Show();
                                });
                            }
                        }
                    }
                    else
                    {
                        if (this.Activity != null)
                        {
                            this.Activity.RunOnUiThread(() =>
                            {
                                Toast.MakeText(Activity, Activity.GetString(Resource.String.Error_Deselect_HasConnection), ToastLength.Long).Show();
                            });
                        }
                    }

                    if (this.Activity != null)
                    {
                        this.Activity.RunOnUiThread(() =>
                        {
                            if (_pbProgressBar != null)
                            {
                                _pbProgressBar.Visibility = ViewStates.Gone;
                            }
                        });
                    }
                });
                threadRedemption.Start();
            }

        }

        /// <summary>
        /// Picks the confirmation dialog by offer type, with the same case-insensitive "mobile"
        /// test used in OnCreateView. The positive button starts the matching redemption; the
        /// negative button does nothing. The dialog is shown through RunOnUiThread.
        /// </summary>
        private void RedeemCoupon()
        {
            ObveTiaBLL bll = new ObveTiaBLL(new DeviceProfileFactory());

            if (_cCoupon.OfferType.ToLower() == "mobile")
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(this.Activity);
                builder.SetMessage("You should only redeem this offer if you are at the establishment and ready to display the offer to the merchant.");
                builder.SetPositiveButton("Redeem", (s, e) => { this.RedeemMobileOffer(); });
                builder.SetNegativeButton("Wait", (s, e) => { });
                this.Activity.RunOnUiThread(() =>
                {
                    builder.Create().Show();
                });
            }
            else
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(this.Activity);
                builder.SetMessage("A downloadable link will be sent the email address associated with your Value Kard Rewards account.");
                builder.SetPositiveButton("Ok", (s, e) => { this.RedeemEmailOffer(); });
                builder.SetNegativeButton("Cancel", (s, e) => { });
                this.Activity.RunOnUiThread(() =>
                {
                    builder.Create().Show();
                });
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            // The activity title is set on each resume, so it returns to the offers title whenever
            // this fragment comes back to the foreground.
            Activity.SetTitle(Resource.String.Activity_Title_Offers); 
        }

        public override void OnSaveInstanceState(Bundle bOutState)
        {
            // The key is written only when an ID is known. This is the same "CouponID" key that
            // OnCreate and OnViewStateRestored read back.
            if (this._iCouponID != null)
            {
                bOutState.PutInt("CouponID", this._iCouponID.Value);
            }

            base.OnSaveInstanceState(bOutState);
        }

        public override void OnViewStateRestored(Bundle bSavedInstanceState)
        {
            base.OnViewStateRestored(bSavedInstanceState);

            if (bSavedInstanceState != null)
            {
                // Overwrites the field whenever a bundle is present. Bundle.GetInt returns 0 if
                // the key was not saved.
                this._iCouponID = bSavedInstanceState.GetInt("CouponID");
            }
        }


        /// <summary>
        /// Builds one location row. It fills a view holder with the row's views, stores the holder
        /// as a tag, wires the directions button, sets the address lines, starts the static map
        /// image and writes the distance text. For a null location it returns a bare inflated row.
        /// </summary>
        public View GetNavigationViewItem(Location location, LayoutInflater inflater)
        {
            View inflatedView = inflater.Inflate(Resource.Layout.OffersDetailsLocationsListAdapter, null, false);

            OfferCouponLocationViewHolder oViewHolder = new OfferCouponLocationViewHolder();

            DeviceProfile dpProfile = (new DeviceProfileFactory()).Construct();

            DistanceType dtCurrentDistanceType = DistanceType.Miles;

            Location lLocation = location;
            if (lLocation != null)
            {

                // The row is inflated again for a real location, and the view holder is recreated,
                // so every lookup below targets this new view.
                inflatedView = inflater.Inflate(Resource.Layout.OffersDetailsLocationsListAdapter, null, false);
                oViewHolder = new OfferCouponLocationViewHolder();


                //Initialize controls
                oViewHolder.llOfferLocationLayout = inflatedView.FindViewById<LinearLayout>(Resource.Id.OffersDetailsLocationsListAdapter_llContainerLayout);
                oViewHolder.tvLocationCity = inflatedView.FindViewById<TextView>(Resource.Id.OffersDetailsLocationsListAdapter_tvLocationCity);
                oViewHolder.tvLocationAddress1 = inflatedView.FindViewById<TextView>(Resource.Id.OffersDetailsLocationsListAdapter_tvLocationAddress1);
                oViewHolder.tvLocationAddress2 = inflatedView.FindViewById<TextView>(Resource.Id.OffersDetailsLocationsListAdapter_tvLocationAddress2);
                oViewHolder.tvLocationCityStateZip = inflatedView.FindViewById<TextView>(Resource.Id.OffersDetailsLocationsListAdapter_tvLocationCityStateZip);
                oViewHolder.tvLocationPhone = inflatedView.FindViewById<TextView>(Resource.Id.OffersDetailsLocationsListAdapter_tvLocationPhone);
                oViewHolder.tvLocationDistance = inflatedView.FindViewById<TextView>(Resource.Id.OffersDetailsLocationsListAdapter_tvLocationDistance);
                oViewHolder.btnNavigatge = inflatedView.FindViewById<Button>(Resource.Id.OffersDetailsLocationsListAdapter_btnNavigate);
                oViewHolder.LocationID = System.Convert.ToInt32(lLocation.LocationID);
                oViewHolder.ivNavigationMap = inflatedView.FindViewById<ImageView>(Resource.Id.OffersDetailsLocationsListAdapter_ivMap);

                // The holder is tagged under the layout's resource ID. Android requires keyed tags
                // to use an application resource ID.
                inflatedView.SetTag(Resource.Layout.OffersDetailsLocationsListAdapter, oViewHolder);


                bool hasLocation = true;

                string sLatitude = string.Empty;
                string sLongitude = string.Empty;
                //Generate direction link

                if (App.Current.LocationService.Location == null || dpProfile.HasGps == false)
                {
                    hasLocation = false;
                }
                else
                {
                    // The invariant culture keeps "." as the decimal separator on every device
                    // locale. Example: 40.5 stays "40.5" rather than "40,5", which would collide
                    // with the comma between latitude and longitude in the URL.
                    sLatitude = App.Current.LocationService.Location.Latitude.ToString(CultureInfo.InvariantCulture);
                    sLongitude = App.Current.LocationService.Location.Longitude.ToString(CultureInfo.InvariantCulture);
                }

                if (oViewHolder.btnNavigatge != null)
                {
                    if (hasLocation == true)
                    {

                        oViewHolder.btnNavigatge.Click += (object sender, EventArgs e) =>
                        {
                            if (sender is Button)
                            {
                                // The start point is the position captured when the row was built,
                                // not the position at click time. The destination is this
                                // location's coordinates.
                                string sUrl = "http://maps.google.com/maps?saddr=" + sLatitude + "," + sLongitude + "&daddr=" + lLocation.Latitude.ToString(CultureInfo.InvariantCulture) + "," + lLocation.Longitude.ToString(CultureInfo.InvariantCulture);

                                Intent idirectionIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(sUrl));
                                // The intent names an explicit maps application component. NewTask
                                // is required because the activity is started from the application
                                // context rather than from an Activity.
                                idirectionIntent.SetClassName("com.google.android.apps.maps", "com.google.android.maps.MapsActivity");
                                idirectionIntent.AddFlags(ActivityFlags.NewTask);
                                this.Activity.ApplicationContext.StartActivity(idirectionIntent);
                            }
                        };
                    }
                    else
                    {
                        oViewHolder.btnNavigatge.Visibility = ViewStates.Gone;
                    }
                }


                if (oViewHolder.tvLocationCity != null)
                {
                    // City, address lines and phone each follow the same rule: show non-empty
                    // text, otherwise clear the view and remove it from the layout.
                    if (!string.IsNullOrEmpty(lLocation.City))
                    {
                        oViewHolder.tvLocationCity.Text = lLocation.City;
                        oViewHolder.tvLocationCity.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        oViewHolder.tvLocationCity.Text = "";
                        oViewHolder.tvLocationCity.Visibility = ViewStates.Gone;
                    }

                }

                if (oViewHolder.tvLocationAddress1 != null)
                {
                    if (!string.IsNullOrEmpty(lLocation.AddressPrefix))
                    {
                        oViewHolder.tvLocationAddress1.Text = lLocation.AddressPrefix;
                        oViewHolder.tvLocationAddress1.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        oViewHolder.tvLocationAddress1.Text = "";
                        oViewHolder.tvLocationAddress1.Visibility = ViewStates.Gone;
                    }
                }

                if (oViewHolder.tvLocationAddress2 != null)
                {
                    if (!string.IsNullOrEmpty(lLocation.Address))
                    {
                        oViewHolder.tvLocationAddress2.Text = lLocation.Address;
                        oViewHolder.tvLocationAddress2.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        oViewHolder.tvLocationAddress2.Text = "";
                        oViewHolder.tvLocationAddress2.Visibility = ViewStates.Gone;
                    }
                }

                if (oViewHolder.tvLocationPhone != null)
                {
                    if (!string.IsNullOrEmpty(lLocation.Telephone))
                    {
                        oViewHolder.tvLocationPhone.Text = lLocation.Telephone;
                        oViewHolder.tvLocationPhone.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        oViewHolder.tvLocationPhone.Text = "";
                        oViewHolder.tvLocationPhone.Visibility = ViewStates.Gone;
                    }
                }




                // Example: City "Springfield", State "ST", PostalCode "12345" gives "Springfield,
                // ST 12345". Only state and postal code give "ST 12345". Only a city gives
                // "Springfield, " with its trailing separator.
                if (oViewHolder.tvLocationCityStateZip != null)
                {
                    string sAddressLine = string.Empty;
                    if (!string.IsNullOrEmpty(lLocation.City))
                    {
                        sAddressLine = lLocation.City + ", ";
                    }
                    if (!string.IsNullOrEmpty(lLocation.State))
                    {
                        sAddressLine = sAddressLine + lLocation.State + " ";
                    }
                    if (!string.IsNullOrEmpty(lLocation.PostalCode))
                    {
                        sAddressLine += lLocation.PostalCode;
                    }

                    if (!string.IsNullOrEmpty(sAddressLine))
                    {
                        oViewHolder.tvLocationCityStateZip.Text = sAddressLine;
                    }
                    else
                    {
                        oViewHolder.tvLocationCityStateZip.Text = "";
                        oViewHolder.tvLocationCityStateZip.Visibility = ViewStates.Gone;
                    }
                }

                if (oViewHolder.ivNavigationMap != null)
                {
                    string sMarkerSettings = "&markers=color:blue%7Clabel:%20%7C" + lLocation.Latitude.ToString(CultureInfo.InvariantCulture) + "," + lLocation.Longitude.ToString(CultureInfo.InvariantCulture);
                    // The static map request is centred on the location at zoom 14 and 300x300
                    // pixels, with one blue marker at the same point. It is loaded through the
                    // UrlImageViewHelper SetUrlDrawable extension.
                    oViewHolder.ivNavigationMap.SetUrlDrawable("https://maps.googleapis.com/maps/api/staticmap?center=" + lLocation.Latitude.ToString(CultureInfo.InvariantCulture) + "," + lLocation.Longitude.ToString(CultureInfo.InvariantCulture) + "&zoom=14&size=300x300" + sMarkerSettings);
                }

                // dtCurrentDistanceType is the local set to Miles earlier in this method, so this
                // method produces "miles away" and "mile".
                string sSuffix = (dtCurrentDistanceType == DistanceType.Kilometers) ? "kms" : "miles";
                sSuffix = sSuffix + " away";
                // A distance of zero or less hides the text. Convert.ToInt32 rounds half to even.
                // Example: 0.4 rounds to 0, giving "Less than a mile away."; 12.6 gives "About 13
                // miles away."; 120 gives "More than 100 miles away."; 170 gives "More than 150
                // miles away."; 260 goes through RoundValueToNearst100 and gives "More than 300
                // miles away."
                if (oViewHolder.tvLocationDistance != null && lLocation.Distance > 0)
                {
                    oViewHolder.tvLocationDistance.Visibility = ViewStates.Visible;

                    if (System.Convert.ToInt32(lLocation.Distance) == 0)
                    {
                        oViewHolder.tvLocationDistance.Text = string.Format(@"Less than a {0} away.", dtCurrentDistanceType == DistanceType.Kilometers ? "km" : "mile");
                    }
                    else if (lLocation.Distance < 100)
                    {
                        oViewHolder.tvLocationDistance.Text = string.Format(@"About {0} {1}.", System.Convert.ToInt16(lLocation.Distance), sSuffix);
                    }
                    else if (lLocation.Distance < 150)
                    {
                        oViewHolder.tvLocationDistance.Text = string.Format(@"More than 100 {0}.", sSuffix);
                    }
                    else if (lLocation.Distance < 200)
                    {
                        oViewHolder.tvLocationDistance.Text = string.Format(@"More than 150 {0}.", sSuffix);
                    }
                    else
                    {
                        oViewHolder.tvLocationDistance.Text = string.Format(@"More than {0} {1}.", RoundValueToNearst100(lLocation.Distance), sSuffix);
                    }
                }
                else
                {
                    oViewHolder.tvLocationDistance.Text = "";
                    oViewHolder.tvLocationDistance.Visibility = ViewStates.Gone;
                }
            }

            return inflatedView;
        }



        /// <summary>
        /// Rounds to a multiple of 100 using Math.Round's default half-to-even rule. Example: 260
        /// gives 2.6, then 3, then 300; 250 gives 2.5, then 2, then 200; 350 gives 400. Any
        /// positive value that would round to 0, such as 40, is raised to 100.
        /// </summary>
        private int RoundValueToNearst100(double dValue)
        {
            int value = (int)Math.Round(dValue / 100);
            if (dValue > 0 && value == 0)
            {
                value = 1;
            }
            return value * 100;
        }

        /// <summary>
        /// Derives from Java.Lang.Object because View.SetTag stores Java objects. That is what lets
        /// GetNavigationViewItem attach an instance to its row.
        /// </summary>
        public class OfferCouponLocationViewHolder : Java.Lang.Object
        {
            public LinearLayout llOfferLocationLayout
            {
                get;
                set;
            }
            public TextView tvLocationCity
            {
                get;
                set;
            }

            public TextView tvLocationAddress1
            {
                get;
                set;
            }

            public TextView tvLocationAddress2
            {
                get;
                set;
            }

            public TextView tvLocationCityStateZip
            {
                get;
                set;
            }

            public TextView tvLocationPhone
            {
                get;
                set;
            }

            public TextView tvLocationDistance
            {
                get;
                set;
            }

            public Button btnNavigatge
            {
                get;
                set;
            }

            public ImageView ivNavigationMap
            {
                get;
                set;
            }

            /// <summary>
            /// Holds the row's location ID, converted from the location's LocationID with
            /// Convert.ToInt32.
            /// </summary>
            public int LocationID
            {
                get;
                set;
            }
        }



        #endregion

    }

}
