/*
 * Gives dialogs analytics setters. Setting AnalyticsScreenName remembers the name and sends a
 * screen view. Setting AnalyticsDescription sends an event whose category is that remembered name
 * and whose action is the value.
 */
using Android.Gms.Analytics;

using Renvedor.AndroidApp;

using DialogFragment = Android.Support.V4.App.DialogFragment;

namespace Renvedor.Mobile.AL
{
	/// <summary>
	/// Base of the application's dialogs
	/// </summary>
	public class RenvedorDialog : DialogFragment
	{
		#region Fields

		private string _sAnalyticsScreenName;

		#endregion

		#region Properties

		public string AnalyticsScreenName
		{
			set
			{
				_sAnalyticsScreenName = value;
				App.Current.AnalyticsTracker.SetScreenName(value);
				App.Current.AnalyticsTracker.Send(new HitBuilders.ScreenViewBuilder().Build());
			}
		}

		public string AnalyticsDescription
		{
			set
			{
				// Before any screen name is set, the category is null.
				App.Current.AnalyticsTracker.Send(new HitBuilders.EventBuilder()
												  .SetCategory(_sAnalyticsScreenName)
												  .SetAction(value)
												  .Build());
			}
		}

		#endregion
	}
}
