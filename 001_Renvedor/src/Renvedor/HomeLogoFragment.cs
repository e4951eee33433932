/*
 * Shows a full-bleed hero image inside the blank_logo layout. The image URL and the offline
 * drawable both depend on the device profile's orientation and connection. In portrait it requests
 * the standard hero at screen width; otherwise it requests the tall hero, sized by screen height.
 * While a download is pending, a placeholder drawable is shown.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Renvedor.Mobile.AL;
using Renvedor.Mobile.AL.Factories;
using Renvedor.Mobile.Models;
using UrlImageViewHelper;

namespace Renvedor.AndroidApp
{
    public class HomeLogoFragment : FragmentBase
    {
        /// <summary>
        /// The logo image view; it stays null when blank_logo has no iv_blank_logo, in which case
        /// no image work is done.
        /// </summary>
        ImageView _iImageView;

        public override void OnCreate(Bundle bSavedInstanceState)
        {
            base.OnCreate(bSavedInstanceState);
        }

        public override void OnResume()
        {
            base.OnResume();

            Activity.SetTitle(Resource.String.home_heading);
        }

        public override View OnCreateView(LayoutInflater liInflater, ViewGroup vgContainer, Bundle bSavedInstanceState)
        {
            View vView = liInflater.Inflate(Resource.Layout.blank_logo, vgContainer, false);
            // Unlike HomeFragment, the container is searched inside this fragment's own inflated
            // layout, not the activity's.
            View vFragment = vView.FindViewById(Resource.Id.main_fragment_container);

            IsDualPane = vFragment != null && vFragment.Visibility == ViewStates.Visible;
            _iImageView = vView.FindViewById<ImageView>(Resource.Id.iv_blank_logo);

            // Every branch sets CenterCrop, so the image fills the view and is cropped, whichever
            // source is used.
            if (_iImageView != null)
            {
                DeviceProfile dpProfile = new DeviceProfileFactory().Construct();
                if (dpProfile.Orientation == DeviceProfile.OrientationTypes.Portrait)
                {
                    if (dpProfile.HasConnection)
                    {
                        _iImageView.SetScaleType(ImageView.ScaleType.CenterCrop);
                        // The third argument, 172,800,000 ms (two days), is the cache age;
                        // placeholder is shown until the URL image arrives.
                        _iImageView.SetUrlDrawable(string.Format("{0}?quality=60&width={1}", App.HeroImageBaseUrl, dpProfile.ScreenWidth), Resource.Drawable.placeholder, 1000 * (60 * 60 * 24 * 2));
                    }
                    else
                    {
                        _iImageView.SetScaleType(ImageView.ScaleType.CenterCrop);
                        _iImageView.SetImageResource(Resource.Drawable.hero);
                    }
                }
                else
                {
                    if (dpProfile.HasConnection)
                    {
                        _iImageView.SetScaleType(ImageView.ScaleType.CenterCrop);
                        // In non-portrait orientation the screen height, not the width, is sent as
                        // the width parameter to the tall image URL.
                        _iImageView.SetUrlDrawable(string.Format("{0}?quality=60&width={1}", App.HeroImageTallBaseUrl, dpProfile.ScreenHeight), Resource.Drawable.placeholder, 1000 * (60 * 60 * 24 * 2));
                    }
                    else
                    {
                        _iImageView.SetScaleType(ImageView.ScaleType.CenterCrop);
                        _iImageView.SetImageResource(Resource.Drawable.hero_tall);
                    }
                }
            }

            AnalyticsScreenName = "Home Logo Screen";

            return vView;
        }
    }
}
