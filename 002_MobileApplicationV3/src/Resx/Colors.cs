/*
 * Holds a Xamarin.Forms colour for light backgrounds, parsed once from hex.
 */
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Resx
{
    public static class Colors
    {
        public static readonly Color LightBackground = Color.FromHex("#F5F5F5");
    }
}
