/*
 * Describes the device the app runs on: its API key and device ID, its form factor, whether it can
 * place calls, and its network state. It also declares an orientation enum.
 */
using System;

namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class DeviceProfile
    {
        public DeviceProfile()
        {
        }

        public string ApiKey { get; set; }
        public string DeviceID { get; set; }
        public bool IsTablet { get; set; }
        public bool IsDualPane { get; set; }
        public bool IsPhoneCallCapable { get; set; }
        public bool IsWifiConnected { get; set; }
        public bool HasConnection { get; set; }

        public enum OrientationType
        {
            Ladscape,
            Portrait,
            Unknown
        }
    }
}
