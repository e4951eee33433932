/*
 * Lets activities react once application setup ends. While resumed and not yet initialized, each
 * activity subscribes to App.Current.InitializedIncremented; when a raise finds IsInitialized
 * true, it unsubscribes and runs FinishedInitializing on the UI thread. OnPause drops the
 * subscription, and the analytics setter sends a screen view.
 */
using System;

using Android.Gms.Analytics;
using Android.Support.V7.App;

using Renvedor.AndroidApp;

namespace Renvedor.Mobile.AL
{
	/// <summary>
	/// Base of the activities shown while and after the application initializes
	/// </summary>
	public abstract class ActivityBase : AppCompatActivity
	{
		#region Fields

		/// <summary>
		/// Non-null only while subscribed, which stops a second subscription on repeated resumes.
		/// </summary>
		private EventHandler<EventArgs> _ehInitializedIncremented;

		#endregion

		#region Properties

		public string AnalyticsScreenName
		{
			set
			{
				App.Current.AnalyticsTracker.SetScreenName(value);
				App.Current.AnalyticsTracker.Send(new HitBuilders.ScreenViewBuilder().Build());
			}
		}

		#endregion

		#region Activity Methods

		protected override void OnResume()
		{
			base.OnResume();

			// If setup already finished before resume, FinishedInitializing is not called from
			// here.
			if (!App.Current.IsInitialized && _ehInitializedIncremented == null)
			{
				_ehInitializedIncremented = delegate(object s, EventArgs e)
				{
					if (App.Current.IsInitialized)
					{
						UnsubscribeToInitialization();
						// Progress events can arrive on the worker thread, so the callback is
						// moved to the UI thread.
						RunOnUiThread(FinishedInitializing);
					}
				};
				App.Current.InitializedIncremented += _ehInitializedIncremented;
			}
		}

		protected override void OnPause()
		{
			base.OnPause();
			UnsubscribeToInitialization();
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Called once the application has finished initializing
		/// </summary>
		protected abstract void FinishedInitializing();

		private void UnsubscribeToInitialization()
		{
			if (_ehInitializedIncremented != null)
			{
				App.Current.InitializedIncremented -= _ehInitializedIncremented;
				_ehInitializedIncremented = null;
			}
		}

		#endregion
	}
}
