/*
 * Signs the user in through the SSO service and signs them out by editing stored preferences.
 * Login stores the token, expiry and user ID, then refreshes the account details and, only if that
 * refresh succeeds, syncs favorites. Login still reports success when the refresh fails.
 */
using System.Threading.Tasks;

namespace Renvedor.MobileApplicationV3.Models
{
    public class AuthenticationBLL
    {
        private DeviceProfile _deviceProfile;
        private ContentProfile _contentProfile;

        public AuthenticationBLL(DeviceProfile deviceProfile, ContentProfile contentProfile)
        {
            _deviceProfile = deviceProfile;
            _contentProfile = contentProfile;
        }

        public async Task<RequestLoginResult> RequestLoginAsync(string emailAddress, string password)
        {
            var client = new AuthenticationApiBLL(_deviceProfile, null, AppSettings.SsoBaseUrl);
            var response = await client.LoginAsync(emailAddress, password).ConfigureAwait(false);

            if (response?.Success != true || string.IsNullOrWhiteSpace(response.UserID))
            {
                // Uses the server's error text when there is one, and the generic account message
                // otherwise.
                return new RequestLoginResult { ErrorMessage = response?.ErrorMessage ?? "There was an error while trying to access the account information." };
            }

            // The token must be stored before SyncFavoriteCampgrounds runs, because that method
            // reads it from preferences rather than taking it as an argument.
            await RenvedorApp.Current.Preferences.AuthToken(response.Token).ConfigureAwait(false);
            await RenvedorApp.Current.Preferences.AuthTokenExpires(response.DateTokenExpires).ConfigureAwait(false);
            await RenvedorApp.Current.Preferences.LoggedInUserID(response.UserID).ConfigureAwait(false);

            var accountsBLL = new AccountsBLL(_deviceProfile, _contentProfile);
            if (await accountsBLL.UpdateAccountDetailsAsync(response.UserID, response.Token, response.DateTokenExpires).ConfigureAwait(false))
            {
                await accountsBLL.SyncFavoriteCampgrounds(response.UserID).ConfigureAwait(false);
            }

            return new RequestLoginResult { Success = true, UserID = response.UserID };
        }

        /// <summary>
        /// Blanks the token and user ID and sets the expiry to DateTime.MinValue, so
        /// UpdateAccountDetailsAsync's expiry check rejects it. Then deletes cached users and
        /// rewards accounts, and returns true whenever no call throws.
        /// </summary>
        public async Task<bool> RequestLogoutAsync()
        {
            await RenvedorApp.Current.Preferences.AuthToken("").ConfigureAwait(false);
            await RenvedorApp.Current.Preferences.AuthTokenExpires(System.DateTime.MinValue).ConfigureAwait(false);
            await RenvedorApp.Current.Preferences.LoggedInUserID("").ConfigureAwait(false);
            await RenvedorApp.Current.Preferences.DeleteAllUsersAsync().ConfigureAwait(false);
            await RenvedorApp.Current.Preferences.DeleteAllVkrAccountsAsync().ConfigureAwait(false);
            return true;
        }
    }
}
