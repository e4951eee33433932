/*
 * Declares the CookieNavigationMode enumeration, which defines no named values.
 */
namespace Renvedor.MobileApplicationV3.Models.Controls
{
    public enum CookieNavigationMode
    {
    }
}
