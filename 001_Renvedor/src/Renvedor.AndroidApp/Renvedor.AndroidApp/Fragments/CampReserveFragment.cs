/*
 * Shows a reservation web page inside the app and keeps one WebView alive across view recreation
 * by retaining the fragment and moving the same view between placeholder frames. OnCreate recovers
 * the URL from saved state when no URL was given, adds display parameters for the mobile site, and
 * appends the rewards card number and postal code when a matching account is found. OnCreateView
 * inflates the layout and finds the placeholder, then InitUI adds the WebView to it.
 * OnSaveInstanceState and OnConfigurationChanged detach the view so it can be added again.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Net;
using Android.Webkit;
using Android.Graphics;
using Android.Support.V4.App;

using Renvedor.Mobile.Models;
using Renvedor.Mobile.AL.Campground;
using Renvedor.Mobile.AL;
using Renvedor.Mobile.AL.Factories;

using System.Runtime.CompilerServices;

namespace Renvedor.AndroidApp
{
    public class CampReserveFragment : FragmentBase
    {
        /// <summary>
        /// Taken from the app-wide value first and otherwise from the first stored account; while
        /// null, no account fields are added to the URL.
        /// </summary>
        private int? _iRewardsID;
        private string _sUrl;
        /// <summary>
        /// Built once and kept by the retained fragment, so the loaded page survives layout
        /// recreation instead of reloading.
        /// </summary>
        private WebView _wvWebView;

        /// <summary>
        /// Replaced on each OnCreateView, which is why the WebView is removed from the old frame
        /// before being added to the new one.
        /// </summary>
        private FrameLayout _flWebViewPlaceholder;

        public CampReserveFragment() { }

        public CampReserveFragment(string sUrl)
        {
            _sUrl = sUrl;
        }
        /// <summary>
        /// Configures the WebView and loads _sUrl only on the first call, but always adds it to the
        /// placeholder, so the view must already be detached from any earlier parent because an
        /// Android view can have only one parent.
        /// </summary>
        public void InitUI()
        {
            if (_wvWebView == null)
            {
                _wvWebView = new WebView(Activity);
                _wvWebView.Settings.JavaScriptEnabled = true;
                _wvWebView.Settings.LoadWithOverviewMode = true;
                _wvWebView.Settings.UseWideViewPort = true;
                _wvWebView.Settings.DomStorageEnabled = true;
                _wvWebView.ScrollBarStyle = ScrollbarStyles.OutsideOverlay;
                _wvWebView.ScrollbarFadingEnabled = false;
                _wvWebView.Focusable = true;
                _wvWebView.FocusableInTouchMode = true;
                _wvWebView.HapticFeedbackEnabled = true;
                _wvWebView.Clickable = true;
                _wvWebView.RequestFocus(Android.Views.FocusSearchDirection.Down);

                if (Activity != null)
                {
                    Activity.RunOnUiThread(
                        delegate
                        {
                            _wvWebView.LoadUrl(_sUrl);
                        });
                }
                _wvWebView.SetWebViewClient(new CampReserveWebViewClient());

                // Back steps through the page history first; Handled stays false when there is no
                // history, leaving the back press to the activity.
                _wvWebView.KeyPress += (sender, keEventArgs) =>
                {
                    keEventArgs.Handled = false;
                    if (keEventArgs.Event.Action == KeyEventActions.Down && keEventArgs.KeyCode == Keycode.Back)
                    {
                        if (_wvWebView != null)
                        {
                            if (_wvWebView.CanGoBack())
                            {
                                _wvWebView.GoBack();
                                keEventArgs.Handled = true;
                            }
                        }
                    }
                };
            }

            _flWebViewPlaceholder.AddView(_wvWebView);
        }
        /// <summary>
        /// Saves the URL with any parameters already appended, plus the WebView history, then
        /// detaches the view for the next layout.
        /// </summary>
        public override void OnSaveInstanceState(Bundle bOutState)
        {
            bOutState.PutString("Url", _sUrl);
            base.OnSaveInstanceState(bOutState);

            if (_wvWebView != null)
            {
                _wvWebView.SaveState(bOutState);
                _flWebViewPlaceholder.RemoveView(_wvWebView);
            }
        }
        public override void OnViewStateRestored(Bundle bSavedInstanceState)
        {
            base.OnViewStateRestored(bSavedInstanceState);

            if (_wvWebView != null)
            {
                _wvWebView.RestoreState(bSavedInstanceState);
            }
        }
        /// <summary>
        /// The view is detached before the base call, and InitUI then re-adds the existing WebView
        /// rather than building a new one.
        /// </summary>
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            if (_wvWebView != null)
            {
                _flWebViewPlaceholder.RemoveView(_wvWebView);
            }
            base.OnConfigurationChanged(newConfig);
            InitUI();
        }
        public override void OnCreate(Bundle bSavedInstanceState)
        {
            base.OnCreate(bSavedInstanceState);

            //some sites require cookies for session management, so we must tell Android to accept cookies
            CookieManager.Instance.SetAcceptCookie(true);

            // Because the instance is retained, _sUrl usually survives, and the saved Url is read
            // only when it is still empty.
            this.RetainInstance = true;

            if (bSavedInstanceState != null)
            {
                if (string.IsNullOrEmpty(_sUrl))
                {
                    _sUrl = bSavedInstanceState.GetString("Url");
                }
            }
            
            // The analytics name uses the URL before any parameters are appended.
            AnalyticsScreenName = "Reserve: " + _sUrl;

            //must add parameters to all mobile site URLs for proper display
            if (!String.IsNullOrEmpty(_sUrl)
                && _sUrl.Contains("m.renvedor.com")
                && !_sUrl.Contains("popup=true")
                && _sUrl.Contains("?"))
            {
                // An existing query string is extended with &, e.g. …/page?a=1 becomes
                // …/page?a=1&popup=true&mode=android.
                _sUrl += "&popup=true&mode=android";
            }
            else if (!String.IsNullOrEmpty(_sUrl)
                && _sUrl.Contains("m.renvedor.com")
                && !_sUrl.Contains("popup=true"))
            {
                // Without a query string, the parameters start one with ?.
                _sUrl += "?popup=true&mode=android";
            }

            //query string additions

            //fill in the following values, if applicable:
            //vkrnumber = the campers rewards account number (Preferences)
            //postalcode = the campers postal code (from selected rewards number)

            ContentProfile cpContentProfile = new ContentProfileFactory().Construct();

            //check global
            if (App.Current.VkrAccountID.HasValue)
            {
                _iRewardsID = App.Current.VkrAccountID;
            }
            //if not in global, check storage
            if (!_iRewardsID.HasValue
                && cpContentProfile.IsPreferencesAvailable)
            {
                List<VkrAccount> lList = App.Current.Preferences.GetVkrAccounts();
                //default choice is the first one (if there are multiple accounts)
                if (lList != null
                    && lList.Count > 0)
                {
                    _iRewardsID = lList[0].ID;
                }
            }
            //if an account can be determined, append those fields
            if (_iRewardsID.HasValue)
            {
                //Reset the store so that user preferences can be loaded
                App.Current.Preferences.UpdateContentProfile(cpContentProfile);

                if (cpContentProfile.IsPreferencesAvailable)
                {
                    //get the selected account
                    List<VkrAccount> lAccounts = App.Current.Preferences.GetVkrAccounts();

                    if (lAccounts != null
                        && lAccounts.Count > 0)
                    {
                        // An app-wide ID may match no stored account; Find then returns null and
                        // nothing is appended.
                        VkrAccount vAccount = lAccounts.Find(cc => cc.ID == _iRewardsID.Value);

                        if (vAccount != null
                            && vAccount.PrimaryInformation != null)
                        {
                            // A bare ? is added before the leading &, giving e.g.
                            // …/page?&vkrnumber=…&postalcode=….
                            if (!_sUrl.Contains("?"))
                            {
                                _sUrl += "?";
                            }
                            _sUrl += "&vkrnumber=" + vAccount.CardNumber
                                   + "&postalcode=" + vAccount.PrimaryInformation.PostalCode;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Re-adds the WebView only if it was detached and nothing has added it to a frame since.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            Activity.SetTitle(Resource.String.CAMPGROUND_RESERVE_FRAGMENT);
            if (_wvWebView != null && _wvWebView.Parent == null)
            {
                _flWebViewPlaceholder.AddView(_wvWebView);
            }
        }
        public override View OnCreateView(LayoutInflater iInflater, ViewGroup vgContainer, Bundle bSavedInstanceState)
        {
            View vDetailsFrame = Activity.FindViewById(Resource.Id.fraDetailFragmentFrame);
            IsDualPane = vDetailsFrame != null && vDetailsFrame.Visibility == ViewStates.Visible;

            View vReserval = iInflater.Inflate(Resource.Layout.Fragment_CampReserve, vgContainer, false);

            // Must be set before InitUI, which adds the WebView to this frame.
            _flWebViewPlaceholder = vReserval.FindViewById<FrameLayout>(Resource.Id.flWebViewPlaceholder);

            InitUI();

            return vReserval;
        }
    }
}
