/*
 * StartUpdating launches UpdateContent on a new thread unless a run is already active. The worker
 * checks the connection, local data and the user's data-usage settings, then asks ContentBLL
 * whether the server revision is newer. If it is, the worker downloads the update and refreshes
 * notifications when campgrounds changed. BeginUpdate and EndUpdate bracket the download, with
 * ContentUpdating true in between, and exceptions are caught without rethrowing.
 */
using System;
using System.Threading;

using Android.Content;

using Renvedor.AndroidApp;
using Renvedor.Mobile.Models;
using Renvedor.Mobile.AL.Factories;

namespace Renvedor.Mobile.AL.Services
{
	/// <summary>
	/// Downloads new campground content in the background (at most every 6 hours, see ContentBLL)
	/// </summary>
	public class ContentUpdateService
	{
		#region Fields

		private Context _cContext;
		/// <summary>
		/// Set under the lock in StartUpdating and cleared in UpdateContent's finally block.
		/// </summary>
		private bool _bRunning;

		#endregion

		#region Properties

		public bool ContentUpdating { get; private set; }

		/// <summary>
		/// Both events are raised on the worker thread, so UI subscribers must move their work to
		/// the UI thread.
		/// </summary>
		public event EventHandler<UpdatingEventArgs> BeginUpdate = delegate { };
		public event EventHandler<UpdatingEventArgs> EndUpdate = delegate { };

		#endregion

		#region Constructors

		public ContentUpdateService(Context cContext)
		{
			_cContext = cContext;
		}

		#endregion

		#region Public Methods

		public void StartUpdating()
		{
			// The lock makes the check and set atomic, so two callers cannot both start a worker.
			lock (this)
			{
				if (_bRunning)
				{
					return;
				}
				_bRunning = true;
			}

			new Thread(UpdateContent).Start();
		}

		#endregion

		#region Private Methods

		private void UpdateContent()
		{
			try
			{
				DeviceProfile dpProfile = new DeviceProfileFactory().Construct();
				ContentProfile cpProfile = new ContentProfileFactory().Construct();

				if (dpProfile.HasConnection && cpProfile.IsDataAvailable && cpProfile.IsPreferencesAvailable)
				{
					App.Current.Preferences.UpdateContentProfile(cpProfile);
					UserPreference upPreference = App.Current.Preferences.GetUserPreferences();

					// Respect the user's data usage settings
					if ((upPreference.DataUsageSettings == PreferencesBLL.DataUsageSettingTypes.WifiOnly && !dpProfile.IsWifiConnected)
						|| (dpProfile.IsRoaming && !upPreference.DataUsageOnRoaming))
					{
						// Returning here raises neither event, and finally still clears _bRunning.
						return;
					}

					ContentBLL contentBLL = new ContentBLL(dpProfile, cpProfile);
					// Only a strictly newer revision triggers a download; an equal revision does
					// nothing.
					if (contentBLL.GetCurrentRevision() > cpProfile.Revision)
					{
						ContentUpdating = true;
						BeginUpdate(this, new UpdatingEventArgs() { Message = "Content Updating" });

						ContentUpdateResults curResults = contentBLL.UpdateContent(new ContentUpdaterFactory(_cContext), false);
						if ((curResults != null) && (curResults.ContentUpdated) && (curResults.CampgroundsUpdated != null) && (curResults.CampgroundsUpdated.Count > 0))
						{
							new NotificationBLL(dpProfile, cpProfile).UpdateNotifications(new NotificationUpdaterFactory(_cContext, curResults));
						}

						ContentUpdating = false;
						EndUpdate(this, new UpdatingEventArgs() { Message = "Content Updated" });
					}
				}
			}
			catch (Exception)
			{
				// No connection to the content services: try again on the next start
				if (ContentUpdating)
				{
					// EndUpdate fires on failure only when BeginUpdate already did, so subscribers
					// see matching pairs.
					ContentUpdating = false;
					EndUpdate(this, new UpdatingEventArgs() { Message = "Content Update Failed" });
				}
			}
			finally
			{
				_bRunning = false;
			}
		}

		#endregion
	}
}
