/*
 * Shows a read-only page of diagnostic details: device maker and model, platform and OS version,
 * app version and build, content revision with its last update date, and the device ID.
 */
using Renvedor.MobileApplicationV3.Resx;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Views.Admin
{
    public class DeviceInfoPage : ContentPage
    {
        public DeviceInfoPage()
        {
            Title = AppResources.About_DeviceInfo_Button;
            BackgroundColor = Color.White;

            var deviceProfile = RenvedorApp.Current.GetDeviceProfile();
            var contentProfile = RenvedorApp.Current.GetContentProfile();

            // Values are read once when the page is built, so the labels do not change while it is
            // open; the content date uses the current culture's short date format.
            Content = new StackLayout
            {
                Margin = new Thickness(10),
                Children =
                {
                    new Label { Text = $"{DeviceInfo.Manufacturer} {DeviceInfo.Model}", TextColor = Color.Black },
                    new Label { Text = $"{DeviceInfo.Platform} {DeviceInfo.VersionString}", TextColor = Color.Black },
                    new Label { Text = $"v{AppInfo.VersionString} ({AppInfo.BuildString})", TextColor = Color.Black },
                    new Label { Text = $"{contentProfile.Revision} ({contentProfile.DateLastUpdated.ToShortDateString()})", TextColor = Color.Black },
                    new Label { Text = deviceProfile.DeviceID, TextColor = Color.Black }
                }
            };
        }
    }
}
