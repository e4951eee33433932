/*
 * Picks the widest photo to request: the main display's width in pixels, or 1080 when the display
 * reports a width of zero or less. The profile overload returns that same value.
 */
using Renvedor.MobileApplicationV3.Models;
using Xamarin.Essentials;

namespace Renvedor.MobileApplicationV3.Helpers
{
    public static class PhotoHelper
    {
        public static int GetPhotoRequestMaxWidth()
        {
            var width = (int)DeviceDisplay.MainDisplayInfo.Width;
            return width > 0 ? width : 1080;
        }

        public static int GetPhotoRequestMaxWidth(DeviceProfile deviceProfile)
        {
            return GetPhotoRequestMaxWidth();
        }
    }
}
