/*
 * A platform location listener. StartUpdating registers this object with the LocationManager for
 * each enabled provider, GPS then network, and seeds Location from a last known fix when none is
 * held. OnLocationChanged then stores each new fix and raises Updated, while the provider status
 * callbacks do nothing.
 */
using System;

using Android.Content;
using Android.Locations;
using Android.OS;

namespace Renvedor.Mobile.AL.Services
{
	/// <summary>
	/// Keeps the device's current location and tells subscribers when it changes
	/// </summary>
	public class LocationService : Java.Lang.Object, ILocationListener
	{
		#region Fields

		/// <summary>
		/// Passed to RequestLocationUpdates as the minimum interval (60000 ms, one minute) and
		/// minimum distance (100 m) between fixes.
		/// </summary>
		private const long _lMIN_TIME = 60000;			// ms between updates
		private const float _fMIN_DISTANCE = 100;		// m between updates

		private Context _cContext;
		private LocationManager _lmLocationManager;

		#endregion

		#region Properties

		/// <summary>
		/// Stays null when no enabled provider has a last known fix.
		/// </summary>
		public Location Location { get; set; }

		public event EventHandler<UpdatingEventArgs> Updated = delegate { };

		#endregion

		#region Constructors

		public LocationService(Context cContext)
		{
			_cContext = cContext;
		}

		#endregion

		#region Public Methods

		public void StartUpdating()
		{
			if (_lmLocationManager == null)
			{
				_lmLocationManager = (LocationManager)_cContext.GetSystemService(Context.LocationService);
			}

			// GPS comes first, so its last known fix is kept when both providers have one.
			foreach (string sProvider in new[] { LocationManager.GpsProvider, LocationManager.NetworkProvider })
			{
				try
				{
					if (_lmLocationManager.IsProviderEnabled(sProvider))
					{
						_lmLocationManager.RequestLocationUpdates(sProvider, _lMIN_TIME, _fMIN_DISTANCE, this);

						if (Location == null)
						{
							Location = _lmLocationManager.GetLastKnownLocation(sProvider);
						}
					}
				}
				catch (Exception)
				{
					// A provider the device lacks or the user refused is skipped
				}
			}
		}

		#endregion

		#region ILocationListener Methods

		public void OnLocationChanged(Location lLocation)
		{
			Location = lLocation;
			Updated(this, new UpdatingEventArgs() { Message = "Location Updated" });
		}

		/// <summary>
		/// A provider enabled later is only used after StartUpdating runs again.
		/// </summary>
		public void OnProviderDisabled(string sProvider)
		{
		}

		public void OnProviderEnabled(string sProvider)
		{
		}

		public void OnStatusChanged(string sProvider, Availability aStatus, Bundle bExtras)
		{
		}

		#endregion
	}
}
