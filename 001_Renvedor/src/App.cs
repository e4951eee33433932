/*
 * Android creates this application object before any activity. OnCreate publishes it through
 * Current, captures the UI synchronization context, builds the shared services and starts a worker
 * thread running Initialize. Initialize does the first-run setup of the preferences and the
 * bundled content and reports each step through InitializationMessage and InitializedIncremented.
 * It then posts its last step to the captured context, so IsInitialized turns true and the final
 * event fires on the UI thread.
 */
using System;
using System.Threading;

using Android.App;
using Android.Gms.Analytics;
using Android.Runtime;

using Renvedor.Mobile.Models;
using Renvedor.Mobile.AL.Factories;
using Renvedor.Mobile.AL.PushNotifications;
using Renvedor.Mobile.AL.Services;

namespace Renvedor.AndroidApp
{
	[Application]
	public class App : Application
	{
		#region Fields

		/// <summary>
		/// Captured in OnCreate so the worker thread can post the completion step back to the UI
		/// thread.
		/// </summary>
		private SynchronizationContext _scContext;		// UI thread of the application

		#endregion

		#region Properties

		/// <summary>
		/// Null until OnCreate runs.
		/// </summary>
		public static App Current { get; private set; }

		public static string HeroImageBaseUrl { get { return "https://renvedor.com/media/app/hero.jpg"; } }
		public static string HeroImageWideBaseUrl { get { return "https://renvedor.com/media/app/hero-wide.jpg"; } }
		public static string HeroImageTallBaseUrl { get { return "https://renvedor.com/media/app/hero-tall.jpg"; } }

		public PreferencesBLL Preferences { get; private set; }
		public LocationService LocationService { get; private set; }
		public ContentUpdateService ContentUpdateService { get; private set; }
		public Tracker AnalyticsTracker { get; private set; }

		public CampgroundFilter CampgroundFilter { get; set; }
		public int? CampgroundFilterID { get; set; }
		public int? VkrAccountID { get; set; }
		public OfferMerchantFilter OfferMerchantFilter { get; set; }
		public bool HasShownNoConnectionMessage { get; set; }

		public bool IsInitialized { get; private set; }
		public string InitializationMessage { get; private set; }
		/// <summary>
		/// The empty delegate keeps the event non-null, so it is raised without a check; progress
		/// raises come from the worker thread, the final one from the posted callback.
		/// </summary>
		public event EventHandler<EventArgs> InitializedIncremented = delegate { };

		#endregion

		#region Constructors

		public App(IntPtr ipJavaReference, JniHandleOwnership jhoTransfer) : base(ipJavaReference, jhoTransfer)
		{
		}

		#endregion

		#region Application Methods

		public override void OnCreate()
		{
			base.OnCreate();

			Current = this;
			// Read here on the main thread, because on the new worker thread
			// SynchronizationContext.Current is null.
			_scContext = SynchronizationContext.Current;

			Preferences = new PreferencesBLL(new ContentProfileFactory());
			LocationService = new LocationService(this);
			ContentUpdateService = new ContentUpdateService(this);
			AnalyticsTracker = GoogleAnalytics.GetInstance(this).NewTracker("YOUR_ANALYTICS_TRACKING_ID");
			new NotificationHelper(this);

			// Started last, after the services above exist, because Initialize calls Preferences.
			new Thread(Initialize).Start();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// First run: creates the preferences database and extracts the bundled campground data
		/// </summary>
		private void Initialize()
		{
			ContentProfile cpProfile = new ContentProfileFactory().Construct();

			if (!cpProfile.IsPreferencesAvailable)
			{
				IncrementInitialization("Creating preferences...");
				Preferences.FirstRun(new UserPreference { ID = 1, UseSDCard = false, DataUsageSettings = PreferencesBLL.DataUsageSettingTypes.WifiOnly });
			}

			if (!cpProfile.IsDataAvailable)
			{
				IncrementInitialization("Extracting campground data...");
			}
			// Runs whether or not data is available; only the progress message depends on
			// IsDataAvailable.
			new ContentUpdaterFactory(this).FirstRun();

			SendOrPostCallback spcFinished = delegate
			{
				// Set before the event is raised so handlers that check IsInitialized see true.
				IsInitialized = true;
				IncrementInitialization("Loading complete");
			};

			if (_scContext != null)
			{
				_scContext.Post(spcFinished, null);
			}
			else
			{
				// Without a context the completion runs on the worker thread itself.
				spcFinished(null);
			}
		}

		private void IncrementInitialization(string sMessage)
		{
			InitializationMessage = sMessage;
			InitializedIncremented(this, new EventArgs());
		}

		#endregion
	}
}
