/*
 * Compile-time constants for the app's keys, service endpoints, sign-in client and web page links.
 * Every service and page URL here has the same host and port, so moving the app to another server
 * means changing each constant. Entries with {n} placeholders are templates for string.Format, and
 * their callers must pass the arguments in the order the query names show.
 */
namespace Renvedor.MobileApplicationV3.Models
{
    public static class AppSettings
    {
        // Keys
        public const string ApiKey = "YOUR_API_KEY";
        /// <summary>
        /// The application identifier as a reverse-domain string.
        /// </summary>
        public const string AppId = "com.renvedor.mobileapplicationv3";
        public const string GoogleStaticMapsKey = "YOUR_GOOGLE_STATIC_MAPS_KEY";

        // Services
        public const string ContentServicesBaseUrl = "http://127.0.0.1:5080/ContentServices.asmx";
        public const string NotificationServicesBaseUrl = "http://127.0.0.1:5080/NotificationServices.asmx";
        public const string GeofenceServicesBaseUrl = "http://127.0.0.1:5080/GeofenceServices.asmx";
        public const string SearchServicesBaseUrl = "http://127.0.0.1:5080/SearchServices.asmx";
        public const string ReviewServicesBaseUrl = "http://127.0.0.1:5080/ReviewServices.asmx";
        /// <summary>
        /// Ends in "/", so callers append a form path straight after it.
        /// </summary>
        public const string FeedbackFormsBaseUrl = "http://127.0.0.1:5080/api/v3/forms/";
        public const string ReservationsBaseApiUrl = "http://127.0.0.1:5080/api";
        /// <summary>
        /// Same base as the reservations API.
        /// </summary>
        public const string AccountServicesBaseUrl = "http://127.0.0.1:5080/api";
        public const string ExclusiveSavingsUrl = "http://127.0.0.1:5080/api/exclusivesavings";
        public const string WeatherServicesBaseUrl = "http://127.0.0.1:5080/api/weather";

        // Sign-in
        public const string SsoBaseUrl = "http://127.0.0.1:5080/identity";
        public const string SsoClientId = "renvedor.mobile";
        public const string SsoClientSecret = "YOUR_SSO_CLIENT_SECRET";
        public const string SsoClientScope = "openid profile renvedor.api";
        /// <summary>
        /// A one-character separator string.
        /// </summary>
        public const string MFADelimiter = "|";

        // Web pages
        public const string BaseImageUrl = "http://127.0.0.1:5080";
        public const string CookieUrl = "http://127.0.0.1:5080";
        public const string ReserveBaseUrl = "http://127.0.0.1:5080";
        public const string ExternalLoginUrl = "http://127.0.0.1:5080/account/externallogin?provider=sso";
        public const string AccountManageUrl = "http://127.0.0.1:5080/account/manage";
        public const string RegisterAccountUrl = "http://127.0.0.1:5080/account/register";
        public const string ForgotPasswordUrl = "http://127.0.0.1:5080/account/forgot-password";
        /// <summary>
        /// {0} is the email address, placed in the query string as given.
        /// </summary>
        public const string VerifyEmailSso = "http://127.0.0.1:5080/account/verify-email?email={0}";
        /// <summary>
        /// Arguments in order: campground id, reservation, arrival, last name, key.
        /// </summary>
        public const string ExpressArrivalUrl = "http://127.0.0.1:5080/campgrounds/{0}/express-arrival/?reservation={1}&arrival={2}&lastname={3}&key={4}";
        public const string RewardsFAQLink = "http://127.0.0.1:5080/value-kard-rewards/faq/";
        /// <summary>
        /// {0} is the card number and {1} the postal code.
        /// </summary>
        public const string RewardsRenewDeepLink = "http://127.0.0.1:5080/value-kard-rewards/purchase-step-2/?vkrNumber={0}&postalCode={1}";
        public const string VkrPurchaseUrl = "http://127.0.0.1:5080/value-kard-rewards/purchase/";
        public const string VkrMoreInformationUrl = "http://127.0.0.1:5080/value-kard-rewards/";
    }
}
