/*
 * Static settings for service keys, base URLs and web request timeouts. Each getter returns a
 * fixed literal on every call, so no value is read from storage or the device, and a change means
 * editing and rebuilding this class.
 */
using Android.App;
using Android.Content;

namespace Renvedor.Mobile.Helpers
{
    public class AppSettings
    {
        public static string ApiKey {
            get
            {
                return "YOUR_API_KEY";
            }
        }
        public static string ObveTiaApiKey
        {
            get
            {
                return "YOUR_OBVETIA_API_KEY";
            }
        }

        /// <summary>
        /// This base URL ends with a slash and FeedbackBaseUrl does not, so code that appends
        /// relative paths must handle the two differently.
        /// </summary>
        public static string ServicesBaseUrl
        {
            get
            {
                return "http://127.0.0.1:5080/";
            }
        }

        // The hosted feedback form service (Wufoo: "https://{0}.wufoo.com", {0} being the account's subdomain)
        public static string FeedbackBaseUrl
        {
            get
            {
                return "http://127.0.0.1:5080";
            }
        }

        /// <summary>
        /// Values are in milliseconds: 900000 / 60000 = 15 minutes, far longer than
        /// WebServiceTimeout's 120000 ms.
        /// </summary>
        public static int WebServiceContentTimeout
        {
            get
            {
                return 900000; // 15 minutes

            }
        }

        public static int WebServiceTimeout
        {
            get
            {
                return 120000; // 2 minutes
            }
        }
    }
}
