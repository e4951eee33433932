/*
 * Exposes one process-wide CookieContainer in a static field.
 */
using System.Net;

namespace Renvedor.MobileApplicationV3.Models
{
    public class AppCookies
    {
        public AppCookies()
        {
        }

        public static CookieContainer CookieContainer = new CookieContainer();
    }
}
