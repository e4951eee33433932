/*
 * Shows one coupon for a stored account and can redeem it on a background thread. The coupon id
 * and account number come from the two-argument constructor or, after recreation, from the
 * saved-instance bundle under "CouponID" and "VkrNumber". OnSaveInstanceState writes those keys,
 * and OnCreate and OnViewStateRestored read them back. OnCreate (only when restoring) and
 * OnCreateView search the stored accounts for a matching card number and keep the match in
 * _vAccount, which RedeemOffer reads for its token and password. OnCreateView loads the coupon on
 * the calling thread and fills the layout's texts and merchant logo.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using Renvedor.Mobile.AL;
using Renvedor.Mobile.AL.Factories;
using Renvedor.Mobile.Models;
using UrlImageViewHelper;
using Android.Graphics.Drawables;
using System.Threading;


namespace Renvedor.AndroidApp
{
    public class OfferRedeemFragment : FragmentBase
    {
        /// <summary>
        /// Nullable so that "not yet set" can be told apart from a real id. OnCreate reads the
        /// saved id only while this has no value.
        /// </summary>
        private int? _iCouponID;
        private string _sVkrNumber;
        /// <summary>
        /// Account whose card number matches _sVkrNumber. It is set in OnCreate or OnCreateView,
        /// and RedeemOffer reads and updates its redeem token.
        /// </summary>
        private VkrAccount _vAccount;
        private OfferDetailsFragment _fOfferDetailsFragment;
        private Bundle _bArguments;
        private LayoutInflater _liInflater;
        private ViewGroup _vgContainer;
        private Bundle _bBundle;
        private View _vView;
        private List<VkrAccount> _lAccounts;
        private Coupon _cCoupon;
        private ProgressBar _pbProgressBar;

        /// <summary>
        /// Used when Android recreates the fragment. The id and number then stay unset until
        /// OnCreate reads them from the saved bundle.
        /// </summary>
        public OfferRedeemFragment()
        {
        }

        public OfferRedeemFragment(int iCouponID, string sVkrNumber)
            : base()
        {
            _iCouponID = iCouponID;
            _sVkrNumber = sVkrNumber;
        }

        /// <summary>
        /// Does nothing unless the content profile reports preferences as available. All network
        /// work runs on a new thread, and outcomes reach the user only as toasts posted to the UI
        /// thread; a successful redemption shows no toast.
        /// </summary>
        private void RedeemOffer()
        {
            DeviceProfile oDeviceProfile = new DeviceProfileFactory().Construct();
           
            ContentProfile oContentProfile = new ContentProfileFactory().Construct();
            bool isConnection = oContentProfile.IsPreferencesAvailable;
            if (isConnection)
            {
                 Thread threadClearNewMessages = new Thread(delegate()
                {

                    // With no known location, both coordinates fall back to 0 rather than null.
                    double? dLatitude = (App.Current.LocationService.Location != null ? App.Current.LocationService.Location.Latitude : 0);
                    double? dLongitude = (App.Current.LocationService.Location != null ? App.Current.LocationService.Location.Longitude : 0);

                    ObveTiaBLL oBLL = new ObveTiaBLL(new DeviceProfileFactory());

                    _lAccounts = new List<VkrAccount>();
                    _lAccounts = App.Current.Preferences.GetVkrAccounts();
                    // Stored in _cCoupon; nothing later in this method reads it.
                    _cCoupon = oBLL.GetCoupon(_sVkrNumber, (int)_iCouponID, dLatitude, dLongitude);

                    if (oDeviceProfile.HasConnection)
                    {
                        string tokenID;
                        // The token is cached on the account. The first redemption requests one
                        // with the card number and password and persists it through
                        // UpdateVkrAccount, and later redemptions reuse it.
                        if (string.IsNullOrEmpty(_vAccount.ObveTiaRedeemToken))
                        {
                            tokenID = oBLL.GetRedeemToken(_sVkrNumber, _vAccount.Password).TokenID;
                            _vAccount.ObveTiaRedeemToken = tokenID;
                            App.Current.Preferences.UpdateVkrAccount(_vAccount);
                        }
                        else
                        {
                            tokenID = _vAccount.ObveTiaRedeemToken;
                        }

                        Redemption oRedemption = null;

                        // Any exception from the call is caught and ignored, leaving oRedemption
                        // null, so the user sees the generic critical-error toast below.
                        try
                        {
                            oRedemption = oBLL.RedeemCoupon(tokenID, (int)_iCouponID, dLatitude, dLongitude);
                        }
                        catch (Exception)
                        {
                        }

                        if (oRedemption != null)
                        {
                            // A returned Redemption with Status false carries the reason in
                            // ErrorMessage, which is shown as is.
                            if (oRedemption.Status == false)
                            {
                                Activity.RunOnUiThread(() =>
                                {
                                    Toast.MakeText(Activity, oRedemption.ErrorMessage, ToastLength.Long).Show();
                                });
                            }
                        }
                        else
                        {
                            Activity.RunOnUiThread(() =>
                            {
                                Toast.MakeText(Activity, Activity.GetString(Resource.String.Error_CriticalError), ToastLength.Long).Show();
                            });
                        }
                    }
                    else
                    {
                        // Activity is null once the fragment is detached, so the toast is posted
                        // only while an activity is present.
                        if (Activity != null)
                        {
                            Activity.RunOnUiThread(() =>
                            {
                                Toast.MakeText(Activity, Activity.GetString(Resource.String.Home_24_ConnectionError), ToastLength.Long).Show();
                            });
                        }
                    }
                });

                // Start returns at once; RedeemOffer does not wait for the thread to finish.
                threadClearNewMessages.Start();
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _lAccounts = App.Current.Preferences.GetVkrAccounts();

            if (savedInstanceState != null)
            {
                // Values given to the constructor take precedence over the saved ones.
                if (!_iCouponID.HasValue)
                {
                    _iCouponID = savedInstanceState.GetInt("CouponID");
                }
                if (string.IsNullOrEmpty(_sVkrNumber))
                {
                    _sVkrNumber = savedInstanceState.GetString("VkrNumber");
                }


                // Comparison lowercases both sides, so a card number "AB12" matches "ab12". If no
                // account matches, _vAccount keeps its previous value.
                foreach (VkrAccount oVkrAccount in _lAccounts)
                {
                    if (oVkrAccount.CardNumber.ToLower() == _sVkrNumber.ToLower())
                    {
                        _vAccount = oVkrAccount;
                        break;
                    }
                }
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _vView = inflater.Inflate(Resource.Layout.OfferRedeemLayout, container, false);
            _pbProgressBar = (ProgressBar)_vView.FindViewById(Resource.Id.pbProgressBar);
            // The screen name joins the account object's string form and the coupon id.
            this.AnalyticsScreenName = "Redeem Offer : " + _vAccount + " : " + _iCouponID;


            ImageView assetImage = _vView.FindViewById<ImageView>(Resource.Id.imgRedeemBuilding);
            // The image's background must be an AnimationDrawable; the cast throws otherwise.
            AnimationDrawable buildingAnimation = (AnimationDrawable)assetImage.Background;
            buildingAnimation.Start();


            double? dLatitude = (App.Current.LocationService.Location != null ? App.Current.LocationService.Location.Latitude : 0);
            double? dLongitude = (App.Current.LocationService.Location != null ? App.Current.LocationService.Location.Longitude : 0);

            ObveTiaBLL oObveTiaBLL = new ObveTiaBLL(new DeviceProfileFactory());
            _lAccounts = App.Current.Preferences.GetVkrAccounts();
            // The coupon is fetched with a null account number and synchronously, so the view is
            // returned only after this call completes.
            Coupon coupon_grid = oObveTiaBLL.GetCoupon(null, (int)_iCouponID, dLatitude, dLongitude);

            ImageView imgOfferItemLogo = _vView.FindViewById<ImageView>(Resource.Id.imgOfferItemLogo);
            TextView txtName = _vView.FindViewById<TextView>(Resource.Id.txtName);
            TextView txtOffer1 = _vView.FindViewById<TextView>(Resource.Id.txtOffer1);
            TextView txtOffer2 = _vView.FindViewById<TextView>(Resource.Id.txtOffer2);
            TextView txtOffer6 = _vView.FindViewById<TextView>(Resource.Id.txtOffer6);

            foreach (VkrAccount oVkrAccount in _lAccounts)
            {
                if (oVkrAccount.CardNumber.ToLower() == _sVkrNumber.ToLower())
                {
                    _vAccount = oVkrAccount;
                    // The name is filled only when an account matches; otherwise txtName keeps its
                    // layout text.
                    txtName.Text = oVkrAccount.PrimaryInformation.FirstName + " " + oVkrAccount.PrimaryInformation.LastName;
                    break;
                }
            }

            txtOffer1.Text = coupon_grid.OfferText;
            txtOffer2.Text = coupon_grid.Restrictions + "\n\n" + coupon_grid.Disclaimer;
            // ValidTo is appended using its default string form.
            txtOffer6.Text = "Valid Through: " + coupon_grid.ValidTo;

            DeviceProfile oDeviceProfile = new DeviceProfileFactory().Construct();
           
            // The logo URL is a fixed base path plus MerchantLogoUrl, with noimage as the fallback
            // drawable. The cache lifetime is one day, 24 × 60 × 60 × 1000 = 86,400,000 ms.
            imgOfferItemLogo.SetUrlDrawable("https://rewards.example/content/coupons/merchants/" + coupon_grid.MerchantLogoUrl, Resource.Drawable.noimage, (long)TimeSpan.FromDays(1).TotalMilliseconds);

            return _vView;
        }


        public override void OnSaveInstanceState(Bundle bOutState)
        {
            // Each key is written only when its value is set, so a restored bundle may lack either
            // one.
            if (_iCouponID != null)
            {
                bOutState.PutInt("CouponID", (int)_iCouponID);
            }
            if (!string.IsNullOrEmpty(_sVkrNumber))
            {
                bOutState.PutString("VkrNumber", _sVkrNumber);
            }

            base.OnSaveInstanceState(bOutState);
        }

        /// <summary>
        /// Unlike OnCreate, this overwrites both fields whenever a bundle exists. A missing
        /// "CouponID" reads as 0 and a missing "VkrNumber" as null.
        /// </summary>
        public override void OnViewStateRestored(Bundle bSavedInstanceState)
        {
            base.OnViewStateRestored(bSavedInstanceState);

            if (bSavedInstanceState != null)
            {
                _iCouponID = bSavedInstanceState.GetInt("CouponID");
                _sVkrNumber = bSavedInstanceState.GetString("VkrNumber");
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            // Sets the host activity's title each time the fragment becomes visible again.
            this.Activity.SetTitle(Resource.String.Offers_Redeem_Title);
        }
    }
}
