/*
 * Builds a DeviceProfile snapshot from the application context: device ID, API keys from
 * AppSettings, screen size in pixels and dp, orientation, phone capability, connectivity and
 * location providers. The telephony and location queries sit inside try blocks, so a failing
 * service leaves that field at its default. The class also has two helpers that hash a string into
 * a Guid.
 */
using System;
using Android.Content;
using Android.Telephony;
using Android.Util;
using Android.Locations;
using Android.App;
using Java.Util;
using Android.Net;
using System.Security.Cryptography;
using System.Text;

using Renvedor.Mobile.Models;


namespace Renvedor.Mobile.AL.Factories
{
	public class DeviceProfileFactory : IDeviceProfileFactory
	{
		Context _cContext;

		public Mobile.Models.DeviceProfile Construct()
		{
			_cContext = Application.Context;
			Mobile.Models.DeviceProfile profile = new Mobile.Models.DeviceProfile();

			profile.DeviceID = GetDeviceID().ToString();
            profile.ApiKey = Renvedor.Mobile.Helpers.AppSettings.ApiKey;
            profile.ObveTiaApiKey = Renvedor.Mobile.Helpers.AppSettings.ObveTiaApiKey;

            DisplayMetrics displayMetrics = _cContext.Resources.DisplayMetrics;
			profile.ScreenWidth = displayMetrics.WidthPixels;
			profile.ScreenHeight = displayMetrics.HeightPixels;
			profile.ScreenWidthDP = ConvertPixelsToDP(displayMetrics.WidthPixels);
			profile.ScreenHeightDP = ConvertPixelsToDP(displayMetrics.HeightPixels);

            
            // Any orientation other than Landscape, such as undefined, is recorded as Portrait.
            if (_cContext.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape)
                {
				profile.Orientation = Mobile.Models.DeviceProfile.OrientationTypes.Ladscape;
				}
			else
				{
				profile.Orientation = Mobile.Models.DeviceProfile.OrientationTypes.Portrait;
				}
			

			//Add phone capabilities
			try 
				{
				TelephonyManager telManager = (TelephonyManager)_cContext.GetSystemService(Context.TelephonyService);
				if(telManager != null) {
					// A null DeviceId makes Encoding.UTF8.GetBytes throw ArgumentNullException.
					// The catch then keeps the random ID and leaves IsPhoneCallCapable unset.
					profile.DeviceID = ToGuid(telManager.DeviceId).ToString();
					// Phone capability here means only that the SIM reports a non-empty line
					// number.
					if(!String.IsNullOrEmpty(telManager.Line1Number)) {
						profile.IsPhoneCallCapable = true;
						}
					else {
						profile.IsPhoneCallCapable = false;
						}
					}
				}
			catch (System.Exception exError) 
				{
				}

			if(String.IsNullOrEmpty(profile.DeviceID)) {
				profile.DeviceID = GetDeviceID().ToString();
				}

			
			// A null NetworkInfo leaves its matching flag at the DeviceProfile default.
			ConnectivityManager connManager = (ConnectivityManager)_cContext.GetSystemService (Context.ConnectivityService);
            if (connManager != null)
            {

                NetworkInfo mWifi = connManager.GetNetworkInfo(ConnectivityType.Wifi);
                NetworkInfo mMobile = connManager.GetNetworkInfo(ConnectivityType.Mobile);
                NetworkInfo active = connManager.ActiveNetworkInfo;
                if (active != null)
                {
                    profile.HasConnection = active.IsConnected;
                }

                if (mWifi != null)
                {
                    profile.IsWifiConnected = mWifi.IsConnected;
                }
                if (mMobile != null)
                {
                    profile.IsRoaming = mMobile.IsRoaming;
                }

            }

			LocationManager locationManager = null;
			// The location flags are reset to false before the try, so an exception leaves them
			// false rather than unset.
			profile.HasGps = false;
			profile.GpsEnabled = false;
			profile.LocationNetworkEnabled = false;
			try {
				if(locationManager == null) {
					locationManager = (LocationManager)_cContext.GetSystemService(Context.LocationService);
					}

				if(locationManager != null) {
					// HasGps means the GPS provider exists even if the user has turned it off.
					// GpsEnabled reports whether it is on now.
					if(locationManager.AllProviders.Contains(LocationManager.GpsProvider)) {
						profile.HasGps = true;
						}
					profile.GpsEnabled = locationManager.IsProviderEnabled(LocationManager.GpsProvider);
					}
				}
			catch (System.Exception exError) 
				{
				}

			// This is a separate try, so a failure here cannot undo the GPS values already set.
			try {
				if(locationManager != null) {
					profile.LocationNetworkEnabled = locationManager.IsProviderEnabled(LocationManager.NetworkProvider);
					}
				}
			catch (System.Exception exError) 
				{
				}

			return profile;
		}

		/// <summary>
		/// The result is truncated toward zero. For example, 1080 px at density 3.0 gives 360 dp,
		/// and 1080 px at density 2.625 gives 411 dp (411.4).
		/// </summary>
		private int ConvertPixelsToDP(float fPixelValue)
		{
			int iDp = (int) ((fPixelValue) / _cContext.Resources.DisplayMetrics.Density);
			return iDp;
		}

		private string GetDeviceID()
		{
			//NOTE:  We aren't checking for APP FIRST RUN here - will use new device IDs
			return System.Guid.NewGuid().ToString();
		}

		/// <summary>
		/// The UTF-8 bytes are hashed with SHA-1 (20 bytes) and cut to the first 16 bytes for the
		/// Guid byte constructor, so the same input always gives the same Guid. That constructor
		/// reads the first 4, 2 and 2 bytes little-endian, so the Guid text does not match the
		/// hash's hex order.
		/// </summary>
		public static Guid ToGuid(string src)
		{
			byte[] stringbytes = Encoding.UTF8.GetBytes(src);
			byte[] hashedBytes = new SHA1CryptoServiceProvider()
				.ComputeHash(stringbytes);
			Array.Resize(ref hashedBytes, 16);
			return new Guid(hashedBytes);
		}


		/// <summary>
		/// Null or empty input returns null, as does any exception. Non-ASCII characters become '?'
		/// before hashing. The 16-byte MD5 becomes 32 hex digits, which are parsed as a Guid and
		/// returned in lowercase hyphenated 8-4-4-4-12 form, keeping the hash's byte order.
		/// </summary>
		public string CalculateMD5Hash(string sInput)
		{
			string sRtnValue = null;

			if(!String.IsNullOrEmpty(sInput)) 
				{
				try 
					{
					MD5 md5 = MD5.Create();
					byte[] sInputBytes = Encoding.ASCII.GetBytes(sInput);
					byte[] sHash = md5.ComputeHash(sInputBytes);

					StringBuilder sb = new StringBuilder();
					for (int i = 0; i < sHash.Length; i++)
						{
						sb.Append(sHash[i].ToString("X2"));
						}
					System.Guid suid = new System.Guid(sb.ToString().ToUpper());
					sRtnValue = suid.ToString();
					}
				catch (System.Exception exError) 
					{
					}
				}
			return sRtnValue ;
		}
	}
}
