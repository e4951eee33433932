/*
 * Snapshot of the device's capabilities and current state: API keys, device ID, form factor,
 * screen size, orientation, phone, connectivity, roaming and location-service flags.
 */
using System;

using SQLite;

namespace Renvedor.Mobile.Models
{
	[Serializable]
	public class DeviceProfile
	{
		/// <summary>
		/// Values are Ladscape = 0 and Portrait = 1, so a new profile defaults to Ladscape.
		/// </summary>
		public enum OrientationTypes
		{
			Ladscape,
			Portrait
		}

		public string ApiKey { get; set; }
        public string ObveTiaApiKey { get; set; }
		public string DeviceID { get; set; }

		public bool IsTablet { get; set; }
		public bool IsDualPane { get; set; }
		public bool IsPhoneCallCapable { get; set; }
		public bool IsWifiConnected { get; set; }
		public bool IsRoaming { get; set; }
		/// <summary>
		/// Screen size is held twice, as plain width and height and as DP width and height.
		/// </summary>
		public int ScreenWidth { get; set; }
		public int ScreenHeight { get; set; }
		public int ScreenWidthDP { get; set; }
		public int ScreenHeightDP { get; set; }
		public OrientationTypes Orientation { get; set; }
		public bool HasGps { get; set; }
		public bool GpsEnabled { get; set; }
		public bool LocationNetworkEnabled { get; set;}
		public bool HasConnection { get; set; }
	}
}
