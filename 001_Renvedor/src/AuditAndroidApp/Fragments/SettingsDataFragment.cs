/*
 * Inflates the settings data layout, sets the analytics screen name, and resets the activity title
 * on every resume so the title survives orientation changes.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Renvedor.Mobile.AL;
using Renvedor.Mobile.AL.Data;

namespace Renvedor.AndroidApp
{
	public class SettingsDataFragment : FragmentBase
	{
		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View vView = inflater.Inflate (Resource.Layout.SettingsDataFragment, container, false);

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
