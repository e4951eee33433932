/*
 * Fragment shown in the Offers section when the user has no rewards account. One button opens a
 * dialog for adding an account, and two others open web pages through an ActionView intent. When
 * the dialog reports a new account, the fragment rebuilds the content profile and refreshes the
 * host menu. It then replaces itself with the offer categories view, in one or two panes.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Renvedor.Mobile.AL;
using Renvedor.Mobile.AL.Factories;
using Renvedor.Mobile.AL.Rewards;
using Android.Net;
using Renvedor.Mobile.Models;
using Uri = Android.Net.Uri;

namespace Renvedor.AndroidApp
{
    public class OfferNoAccountFragment : FragmentBase
    {
        /// <summary>
        /// Static, so a single dialog reference is shared by every instance of this fragment; it is
        /// cleared once an account is added.
        /// </summary>
        public static RewardsAccountAddDialog _oDialog;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.OfferNoneLayout, container, false);

            this.AnalyticsScreenName = "Offers";

            Button button1 = view.FindViewById<Button>(Resource.Id.btnAddAccount);
            // Each tap creates a fresh dialog with an empty argument bundle and subscribes the
            // account-added handler to it.
            button1.Click += delegate
            {
                FragmentTransaction ft = this.FragmentManager.BeginTransaction();
                _oDialog = new RewardsAccountAddDialog();
                Bundle args = new Bundle();
                _oDialog.Arguments = args;
                _oDialog.AccountAdded += oDialog_AccountAdded;
                _oDialog.Show(ft, "RewardsAccountAddDialog");
            };

            Button button2 = view.FindViewById<Button>(Resource.Id.btnValueKard);
            button2.Click += delegate
            {
                Uri uri = Uri.Parse("https://rewards.example/value-kard-rewards/");
                // An ActionView intent with a web URI hands the page to whichever app handles
                // links.
                Intent searchIntent = new Intent(Intent.ActionView, uri);
                this.StartActivity(searchIntent);
            };

            Button button3 = view.FindViewById<Button>(Resource.Id.btnReload);
            button3.Click += delegate
            {
                Uri uri = Uri.Parse("https://rewards.example/webtransactions/valuekard/purchase/default.aspx");
                Intent searchIntent = new Intent(Intent.ActionView, uri);
                this.StartActivity(searchIntent);
            };

            return view;
        }

        private void oDialog_AccountAdded(object sender, EventArgs e)
        {
            // The profile is rebuilt and pushed to preferences first, so the menu refresh and the
            // next fragment see the newly added account.
            ContentProfile oProfile = new ContentProfileFactory().Construct();
            App.Current.Preferences.UpdateContentProfile(oProfile);

            if (oProfile.IsPreferencesAvailable)
            {
                MainActivity mActivity = (MainActivity)this.Activity;
                if (mActivity != null)
                {
                    mActivity.OnUpdateMenuNavigation();
                }
            }

            _oDialog = null;

            // In dual-pane mode the categories load alongside a blank logo column; in single pane
            // only the main fragment is replaced.
            if (this.IsDualPane)
            {
                this.LoadFragments(new OfferCategoriesFragment(), new BlankLogoFragment());
            }
            else
            {
                this.LoadMainFragment(new OfferCategoriesFragment());
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            this.Activity.SetTitle(Resource.String.Offers);
        }
    }
}
