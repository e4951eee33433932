/*
 * Derives layout choices from the app-wide accessible-fonts flag, the platform and the screen
 * width in device-independent units. The properties combine these into boolean tests, and the two
 * methods turn the flag into a label bottom padding and a label font size.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Helpers
{
    public static class AccessibilityHelper
    {
        public static bool HasAccessibleFontSizes
        {
            get
            {
                return RenvedorApp.Current.HasAccessibleFonts;
            }
        }

        public static bool IsSmallDeviceWidth
        {
            get
            {
                // Pixel width divided by density gives device-independent units, so 1080 / 3 =
                // 360, which is not small because the test is strictly below 360.
                var curWidth = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
                return curWidth < 360;
            }
        }



        /// <summary>
        /// The platform is checked only when accessible fonts are on, so the result is true only
        /// for Android with that flag set.
        /// </summary>
        public static bool IsAndroidWithAccessibleFontSizes
        {
            get
            {
                if (RenvedorApp.Current.HasAccessibleFonts)
                    return DeviceInfo.Platform.Equals(DevicePlatform.Android);

                return false;
            }
        }

        public static bool IsIOSWithAccessibleFontSizes
        {
            get
            {
                if (RenvedorApp.Current.HasAccessibleFonts)
                    return DeviceInfo.Platform.Equals(DevicePlatform.iOS);

                return false;
            }
        }

        /// <summary>
        /// Uses the same width test as IsSmallDeviceWidth and also requires the accessible-fonts
        /// flag.
        /// </summary>
        public static bool IsSmallDeviceWithAccessibleFontSizes
        {
            get
            {
                var curWidth = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
                return RenvedorApp.Current.HasAccessibleFonts && curWidth < 360;
            }
        }

        /// <summary>
        /// Bottom padding starts at 4, or 2 on iOS, and drops by 1 without accessible fonts:
        /// normally 3 or 1, and with accessible fonts 4 or 2.
        /// </summary>
        public static Thickness GetLabelPaddingWithIcon()
        {
            int titlePadding = 4;
            if (Device.RuntimePlatform == "iOS")
            {
                titlePadding = 2;
            }

            if (!HasAccessibleFontSizes)
            {
                return new Thickness(0, 0, 0, titlePadding - 1);
            }
            else
            {
                return new Thickness(0, 0, 0, titlePadding);
            }
        }

        /// <summary>
        /// Accessible fonts get the smaller Small named size and other cases get Medium, both sized
        /// for Label.
        /// </summary>
        public static double GetButtonLabelFontSize()
        {
            if (!HasAccessibleFontSizes)
            {
                return Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            }
            else
            {
                return Device.GetNamedSize(NamedSize.Small, typeof(Label));
            }
        }


    }
}
