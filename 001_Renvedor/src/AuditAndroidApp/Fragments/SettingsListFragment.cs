/*
 * Inflates the settings list layout and sets the analytics screen name. OnCreate only defers to
 * the base class, and OnResume sets the settings title again on every resume so it stays correct
 * after the activity is recreated, for example on rotation.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Renvedor.Mobile.AL;
using Renvedor.Mobile.AL.Services;
using Renvedor.Mobile.AL.Factories;
using Renvedor.Mobile.AL.Data;
using Renvedor.Mobile.Models;

namespace Renvedor.AndroidApp
{
	public class SettingsListFragment : FragmentBase
	{
		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View vView = inflater.Inflate (Resource.Layout.SettingsListFragment, container, false);

			AnalyticsScreenName = "Settings";

			return vView;
		}

		public override void OnResume ()
		{
			base.OnResume ();

            //update title on orientation change
            Activity.SetTitle(Resource.String.settings_title);
		}
	}
}
