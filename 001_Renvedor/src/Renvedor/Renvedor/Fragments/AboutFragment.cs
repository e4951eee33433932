/*
 * Builds the About screen from string resources. The mobile, privacy and legal texts are rendered
 * from HTML markup, and the app's version name is placed in front of the version view's layout
 * text. Each view is looked up and skipped when the layout lacks it.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

using Renvedor.Mobile.AL;
using Android.Text;
using Android.Text.Method;

namespace Renvedor.AndroidApp
{
    public class AboutFragment : FragmentBase
    {
        public override void OnResume()
        {
            base.OnResume();
            Activity.SetTitle(Resource.String.ABOUT_FRAGMENT);
        }
        public override View OnCreateView(LayoutInflater liInflater, ViewGroup vgContainer, Bundle bSavedInstanceState)
        {
			View vAbout = liInflater.Inflate(Resource.Layout.Fragment_About, vgContainer, false);
            AnalyticsScreenName = "About Screen";

            TextView tvMobileTextView = vAbout.FindViewById<TextView>(Resource.Id.tvAboutMobile);
            if (tvMobileTextView != null)
			    tvMobileTextView.TextFormatted = Html.FromHtml(GetString(Resource.String.MobileAboutText));

            TextView tvPrivacyTextView = vAbout.FindViewById<TextView>(Resource.Id.tvAboutPrivacy);
            if (tvPrivacyTextView != null)
                tvPrivacyTextView.TextFormatted = Html.FromHtml(GetString(Resource.String.PrivacyAboutText));

            TextView tvLegalTextView = vAbout.FindViewById<TextView>(Resource.Id.tvAboutLegal);
            if (tvLegalTextView != null)
            {
                tvLegalTextView.Clickable = true;
                // LinkMovementMethod makes links in the rendered legal text respond to taps; the
                // mobile and privacy texts get no such handler.
                tvLegalTextView.MovementMethod = LinkMovementMethod.Instance;
                tvLegalTextView.TextFormatted = Html.FromHtml(GetString(Resource.String.LegalAboutText));
            }
            TextView tvAboutVersionTextView = vAbout.FindViewById<TextView>(Resource.Id.tvAboutVersion);
            if (tvAboutVersionTextView != null)
            {
                // Flags 0 requests the basic package info for this app, which includes
                // VersionName.
                PackageInfo piPackageInfo = Activity.PackageManager.GetPackageInfo(Activity.PackageName, 0);
                if(piPackageInfo != null)
                {
                    string sVersionString = "Version " + piPackageInfo.VersionName;

                    // The version line and a blank line go before the text the layout already
                    // holds; for example, VersionName 3.1 and layout text T give "Version 3.1", an
                    // empty line, then T.
                    tvAboutVersionTextView.Text = sVersionString + "\n\n" + tvAboutVersionTextView.Text;
                }
            }

            return vAbout;
        }
    }
}
