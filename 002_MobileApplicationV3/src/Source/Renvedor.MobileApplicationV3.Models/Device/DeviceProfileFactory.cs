/*
 * Builds a DeviceProfile snapshot holding the API key from app settings, a persistent device ID,
 * and the current internet and Wi-Fi state. ConstructAsync runs synchronously and reads
 * Xamarin.Essentials connectivity once per call, so a profile does not follow later network
 * changes.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Linq;
using System.Threading.Tasks;

namespace Renvedor.MobileApplicationV3.Models
{
	public class DeviceProfileFactory : IDeviceProfileFactory
	{
        public DeviceProfile ConstructAsync()
		{
			var deviceProfile = new DeviceProfile();

            deviceProfile.ApiKey = AppSettings.ApiKey;

            // The ID is filled only when the new profile has none.
            if (string.IsNullOrEmpty(deviceProfile.DeviceID))
            {
                deviceProfile.DeviceID = GetDeviceID();
            }

            var current = Connectivity.NetworkAccess;

            // Only full internet access counts; any other NetworkAccess value leaves HasConnection
            // at its default.
            if (current == NetworkAccess.Internet)
            {
                deviceProfile.HasConnection = true;
            }

            // Checked separately from internet access, so Wi-Fi can be reported as connected even
            // when HasConnection is false.
            if (Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi))
                deviceProfile.IsWifiConnected = true;

            return deviceProfile;
		}

		/// <summary>
		/// Runs the function on the UI thread and hands back a task that completes with its result
		/// or faults with its exception, so callers on other threads can await the work.
		/// </summary>
		private Task<T> BeginInvokeOnMainThreadAsync<T>(Func<Task<T>> function)
		{
			var tcs = new TaskCompletionSource<T>();
			Device.BeginInvokeOnMainThread(async () =>
			{
				try
				{
					T result = await function();
					tcs.SetResult(result);
				}
				catch (Exception e)
				{
					tcs.SetException(e);
				}
			});

			return tcs.Task;
		}

		private Task<bool> BeginInvokeOnMainThreadAsync(Func<Task> function)
		{
			var tcs = new TaskCompletionSource<bool>();
			Device.BeginInvokeOnMainThread(async () =>
			{
				try
				{
					await function();
					tcs.SetResult(true);
				}
				catch (Exception e)
				{
					tcs.SetException(e);
				}
			});

			return tcs.Task;
		}

		/// <summary>
		/// Converts actual pixels to "device independent" density values (aka dp, density independent pixels).
		/// </summary>
		/// <param name="pixelValue">Pixel value from GetPixelFor...()</param>
		/// <param name="density">Density to convert by</param>
		private double ConvertPixelsToDP(double pixelValue, double density)
		{
			return pixelValue / density;
		}

        /// <summary>
        /// A GUID is generated once and saved under the "DeviceID" preference; later calls return
        /// the stored value until preferences are cleared.
        /// </summary>
        private string GetDeviceID()
		{
            string _deviceID = Preferences.Get("DeviceID", string.Empty);

            if (string.IsNullOrWhiteSpace(_deviceID))
            {
                _deviceID = Guid.NewGuid().ToString();

                Preferences.Set("DeviceID", _deviceID);
            }

            return _deviceID;
        }
	}
}
