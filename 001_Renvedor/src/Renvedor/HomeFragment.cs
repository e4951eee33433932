/*
 * Builds the home screen: four navigation buttons, a new-notification count on one of them, and a
 * hero image that is hidden in dual-pane layouts and otherwise loaded from a URL or a bundled
 * drawable. OnCreateView inflates the layout, decides IsDualPane from the activity's layout, wires
 * each button to load fragments through the FragmentBase loaders, and sets up the hero image.
 * OnConfigurationChanged repeats the same hero image selection for API levels below 11. OnDestroy
 * walks the saved view tree to detach background drawables and remove child views before dropping
 * the reference.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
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
    public class HomeFragment : FragmentBase
    {
        /// <summary>
        /// Hero image from the inflated layout; null when the layout has no iv_home_hero, and every
        /// use checks for that.
        /// </summary>
        ImageView _ivImageView;
        /// <summary>
        /// Root view returned by OnCreateView, kept so OnDestroy can unbind it; set to null once it
        /// has been unbound.
        /// </summary>
        View _vView;

        public override void OnDestroy()
        {
            base.OnDestroy();

            // OnDestroy may run without OnCreateView ever having inflated a view, so the tree is
            // only walked when there is one.
            if (_vView != null)
            {
                UnbindDrawables(_vView);
                System.GC.Collect();
            }
            
            _vView = null;
        }

        /// <summary>
        /// Works depth first: every child is unbound before its parent's children are removed. Only
        /// Background drawables are detached, not ImageView sources.
        /// </summary>
        private void UnbindDrawables(View vView)
        {
            if (vView.Background != null)
            {
                vView.Background.SetCallback(null);
            }
            if (vView is ViewGroup)
            {
                // ChildCount is read on each pass but does not change during the loop, because
                // RemoveAllViews only runs after it.
                for (int iLoop = 0; iLoop< ((ViewGroup)vView).ChildCount; iLoop ++)
                {
                    UnbindDrawables(((ViewGroup)vView).GetChildAt(iLoop));
                }

                ((ViewGroup)vView).RemoveAllViews();
            }
        }

        public override void OnCreate(Bundle bSavedInstanceState)
        {
            base.OnCreate(bSavedInstanceState);

            // The title is set here and again in OnResume, so it is correct both on first creation
            // and on return to this screen.
            Activity.SetTitle(Resource.String.home_heading);
            AuditApp.Android.AndroidPlaystoreAudit.Instance.Run(Activity);
        }

        public override void OnResume()
        {
            base.OnResume();

            // Other screens, such as FeedbackFragment, set their own titles, so the home title is
            // restored whenever this fragment resumes.
            Activity.SetTitle(Resource.String.home_heading);
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            // Only devices below API level 11 refresh the hero image here. On newer levels this
            // override does nothing beyond the base call.
            if ((int)Android.OS.Build.VERSION.SdkInt < 11)
            {
                if (_ivImageView != null)
                {
                    if (IsDualPane)
                    {
                        _ivImageView.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        _ivImageView.Visibility = ViewStates.Visible;

                        DeviceProfile dpNetworkProfile = new DeviceProfileFactory().Construct();
                        if (dpNetworkProfile.HasConnection)
                        {
                            _ivImageView.SetScaleType(ImageView.ScaleType.CenterCrop);

                            if(dpNetworkProfile.ScreenWidth >= dpNetworkProfile.ScreenHeight)
                            {
                                // The third argument is 1000 * 172,800 = 172,800,000 ms, two days,
                                // used as the cache age. hero_wide is the drawable shown if the
                                // download is not available.
                                _ivImageView.SetUrlDrawable(string.Format("{0}?quality=60&width={1}", App.HeroImageWideBaseUrl, dpNetworkProfile.ScreenWidth), Resource.Drawable.hero_wide, 1000 * (60 * 60 * 24 * 2));
                            }
                            else
                            {
                                _ivImageView.SetUrlDrawable(string.Format("{0}?quality=60&width={1}", App.HeroImageBaseUrl, dpNetworkProfile.ScreenWidth), Resource.Drawable.hero, 1000 * (60 * 60 * 24 * 2));
                            }


                        }
                        else
                        {
                            // Offline, the bundled drawable is chosen by the profile's Orientation
                            // value, not by comparing width and height as the online branch does.
                            if (dpNetworkProfile.Orientation == DeviceProfile.OrientationTypes.Portrait)
                            {
                                _ivImageView.SetImageResource(Resource.Drawable.hero);
                            }
                            else
                            {
                                _ivImageView.SetImageResource(Resource.Drawable.hero_wide);
                            }
                        }
                    }
                }
            }
        }

        public override View OnCreateView(LayoutInflater liInflater, ViewGroup vgContainer, Bundle bSavedInstanceState)
        {
            _vView = liInflater.Inflate(Resource.Layout.home, vgContainer, false);

            AnalyticsScreenName = "Home Screen";

            // The container is looked up in the activity, not in this fragment's own layout. Dual
            // pane means the activity layout has main_fragment_container and it is visible.
            View vFragment = Activity.FindViewById(Resource.Id.main_fragment_container);
            IsDualPane = vFragment != null && vFragment.Visibility == ViewStates.Visible;

            Button btnFindCampList = _vView.FindViewById<Button>(Resource.Id.btn_home_find_camps_list);
            Button btnRewardsAccount = _vView.FindViewById<Button>(Resource.Id.btn_home_registered_rewards_account);
            Button btnNotificationList = _vView.FindViewById<Button>(Resource.Id.btn_home_notifications);
            Button btnOffers = _vView.FindViewById<Button>(Resource.Id.btn_home_offers);
            ContentProfile cpfProfile = new ContentProfileFactory().Construct();
            _ivImageView = _vView.FindViewById<ImageView>(Resource.Id.iv_home_hero);

            // The notification badge and the profile update only happen when preferences are
            // available; otherwise the button keeps its plain text.
            if (cpfProfile.IsPreferencesAvailable)
            {
                App.Current.Preferences.UpdateContentProfile(cpfProfile);

                System.Collections.Generic.List<Renvedor.Mobile.Models.Notification> lTempList = App.Current.Preferences.GetNotifications();
                // Only notifications whose Status is New are counted. For example, three new ones
                // turn the label into "<label> (3)", and zero leaves it unchanged.
                lTempList = lTempList.FindAll(n => n.Status == Renvedor.Mobile.Models.Notification.StatusTypes.New);

                if(lTempList != null && lTempList.Count > 0)
                {
                    btnNotificationList.Text += " (" + lTempList.Count + ")";
                }
            }

            // The list type travels as the enum's name in the "ListType" argument, so
            // CampListFragment must parse the same string.
            btnFindCampList.Click += (object sender, EventArgs eArgs) =>
            {
                CampListFragment fragment = new CampListFragment();

                Bundle args = new Bundle();
                args.PutString("ListType", CampListFragment.ListTypes.Find.ToString());
                fragment.Arguments = args;

                if (IsDualPane)
                {
                    LoadFragments(fragment, new BlankLogoFragment());
                }
                else
                {
                    LoadMainFragment(fragment);
                }
            };

            btnRewardsAccount.Click += (object sender, EventArgs eArgs) =>
            {
                if (IsDualPane)
                {
                    LoadFragments(new RewardsAccountFragment(), new BlankRewardsLogoFragment());
                }
                else
                {
                    LoadMainFragment(new RewardsAccountFragment());
                }
            };

            // In dual pane only the secondary loader is called, with the notification list as its
            // single fragment.
            btnNotificationList.Click += (object sender, EventArgs eArgs) =>
            {
                if (IsDualPane)
                {
                    LoadSecondaryFragment(new NotificationListFragment());
                }
                else
                {
                    LoadMainFragment(new NotificationListFragment());
                }
            };

            btnOffers.Click += (object sender, EventArgs eArgs) =>
            {
                // Offers depend on saved VKR accounts: with at least one, the categories screen
                // opens; with none, the no-account screen opens instead.
                if (App.Current.Preferences.GetVkrAccounts().Count > 0)
                {
                    if (IsDualPane)
                    {
                        LoadFragments(new OfferCategoriesFragment(), new BlankLogoFragment());
                    }
                    else
                    {
                        LoadMainFragment(new OfferCategoriesFragment());
                    }
                }
                else
                {
                    if (IsDualPane)
                    {
                        // In dual pane the no-account case pairs a fresh HomeFragment with
                        // OfferNoAccountFragment, not a blank logo fragment.
                        LoadFragments(new HomeFragment(), new OfferNoAccountFragment());
                    }
                    else
                    {
                        LoadMainFragment(new OfferNoAccountFragment());
                    }
                }
            };

            if (_ivImageView != null)
            {
                // In dual pane the hero image is hidden entirely, so no network request or
                // drawable load happens.
                if (IsDualPane)
                {
                    _ivImageView.Visibility = ViewStates.Gone;
                }
                else
                {
                    _ivImageView.Visibility = ViewStates.Visible;

                    DeviceProfile dpNetworkProfile = new DeviceProfileFactory().Construct();
                    if (dpNetworkProfile.HasConnection)
                    {
                        _ivImageView.SetScaleType(ImageView.ScaleType.CenterCrop);

                        // A square screen counts as wide because the test is >=. For example, a
                        // 1080×1920 profile fails the test and requests
                        // HeroImageBaseUrl?quality=60&width=1080 with hero as the fallback.
                        if (dpNetworkProfile.ScreenWidth >= dpNetworkProfile.ScreenHeight)
                        {
                            _ivImageView.SetUrlDrawable(string.Format("{0}?quality=60&width={1}", App.HeroImageWideBaseUrl, dpNetworkProfile.ScreenWidth), Resource.Drawable.hero_wide, 1000 * (60 * 60 * 24 * 2));
                        }
                        else
                        {
                            _ivImageView.SetUrlDrawable(string.Format("{0}?quality=60&width={1}", App.HeroImageBaseUrl, dpNetworkProfile.ScreenWidth), Resource.Drawable.hero, 1000 * (60 * 60 * 24 * 2));
                        }


                    }
                    else
                    {
                        if (dpNetworkProfile.Orientation == DeviceProfile.OrientationTypes.Portrait)
                        {
                            _ivImageView.SetImageResource(Resource.Drawable.hero);
                        }
                        else
                        {
                            _ivImageView.SetImageResource(Resource.Drawable.hero_wide);
                        }
                    }
                }
            }

            // The same view is kept in _vView for OnDestroy.
            return _vView;
        }
    }
}
