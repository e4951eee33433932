namespace Renvedor.MobileApplicationV3.Models.Controls
{
    public enum CookieNavigationMode
    {
        Back,
        Forward,
        New,
        Refresh
    }
}
