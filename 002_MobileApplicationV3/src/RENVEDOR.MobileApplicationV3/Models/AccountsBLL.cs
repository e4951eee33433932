/*
 * Reads and updates the signed-in user's account over the account services API and mirrors the
 * results into stored preferences. Every request goes through SendAsync, which adds the bearer
 * token and turns failures into a response with ErrorMessage set instead of throwing, so callers
 * test Success flags and nulls. UpdateAccountDetailsAsync refreshes the cached user, rewards
 * accounts and last-update time. SyncFavoriteCampgrounds merges server favorites into the local
 * ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Renvedor.MobileApplicationV3.Models.Rest;

namespace Renvedor.MobileApplicationV3.Models
{
    public class AccountsBLL : BaseApiBLL
    {
        private ContentProfile _contentProfile;

        public AccountsBLL(DeviceProfile deviceProfile, ContentProfile contentProfile)
            : base(deviceProfile, null, AppSettings.AccountServicesBaseUrl)
        {
            _contentProfile = contentProfile;
        }

        /// <summary>
        /// Returns false without sending a request when the user ID or token is blank or the expiry
        /// is already past. It also returns false when the reply lacks Success or a user.
        /// </summary>
        public async Task<bool> UpdateAccountDetailsAsync(string userId, string authToken, DateTime authTokenExpires)
        {
            if (string.IsNullOrWhiteSpace(userId) || string.IsNullOrWhiteSpace(authToken) || authTokenExpires < DateTime.Now)
            {
                return false;
            }

            var response = await SendAsync<GetAccountDetailsResponse>(HttpMethod.Get, "/accounts/" + userId, authToken, null).ConfigureAwait(false);
            if (response?.Success != true || response.User == null)
            {
                return false;
            }

            // The saves run in this order, so the last-update stamp is written only after the user
            // is stored. Rewards accounts are saved only when the reply includes them.
            await RenvedorApp.Current.Preferences.SaveUserAsync(response.User).ConfigureAwait(false);
            if (response.User.RewardsAccounts != null)
            {
                await RenvedorApp.Current.Preferences.SaveVkrAccountsAsync(userId, response.User.RewardsAccounts).ConfigureAwait(false);
            }

            await RenvedorApp.Current.Preferences.DateTimeLastAccountUpdate(DateTime.Now).ConfigureAwait(false);
            return true;
        }

        public async Task<User> GetCurrentLoggedInUserAsync()
        {
            return await RenvedorApp.Current.GetUser(_deviceProfile, _contentProfile).ConfigureAwait(false);
        }

        /// <summary>
        /// Uses the stored token and returns null for any failed or unsuccessful reply.
        /// </summary>
        public async Task<User> GetAccountDetailsAsync(string userId)
        {
            var authToken = await RenvedorApp.Current.Preferences.AuthToken().ConfigureAwait(false);
            var response = await SendAsync<GetAccountDetailsResponse>(HttpMethod.Get, "/accounts/" + userId, authToken, null).ConfigureAwait(false);
            return response?.Success == true ? response.User : null;
        }

        /// <summary>
        /// Posts {"ProfilePhoto": value} for the stored user ID. The reply is awaited but not
        /// returned, and errors end inside SendAsync.
        /// </summary>
        public async Task UpdateProfilePhoto(string profileImage)
        {
            var userId = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);
            var authToken = await RenvedorApp.Current.Preferences.AuthToken().ConfigureAwait(false);
            var body = JsonConvert.SerializeObject(new Dictionary<string, string> { ["ProfilePhoto"] = profileImage });
            await SendAsync<UpdateProfilePhotoResponse>(HttpMethod.Post, "/accounts/" + userId + "/photo", authToken, body).ConfigureAwait(false);
        }

        public async Task SyncFavoriteCampgrounds(string userId)
        {
            var favorites = await RenvedorApp.Current.Preferences.GetFavoriteCampgroundsAsync().ConfigureAwait(false);
            var authToken = await RenvedorApp.Current.Preferences.AuthToken().ConfigureAwait(false);
            // Sends the local favorite IDs as a JSON array such as [12,40].
            var body = JsonConvert.SerializeObject(favorites.Select(f => f.CampgroundID).ToArray());

            var response = await SendAsync<SyncFavoriteCampgroundsResponse>(HttpMethod.Post, "/accounts/" + userId + "/favorites/sync", authToken, body).ConfigureAwait(false);
            if (response?.SyncSuccess != true || response.FavoriteCampgrounds == null)
            {
                return;
            }

            // Adds only server favorites that are missing locally: with local 12,40 and server
            // 12,40,55, only 55 is added. Local favorites the server lacks are kept.
            foreach (var favorite in response.FavoriteCampgrounds.Where(f => !favorites.Exists(x => x.CampgroundID == f.CampgroundID)))
            {
                await RenvedorApp.Current.Preferences.AddFavoriteCampgroundAsync(favorite.CampgroundID).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The body is deserialized whatever the status code. An empty body that yields null
        /// becomes new T(). A failure status with no server message gets the generic message, and
        /// any exception returns a T that holds it.
        /// </summary>
        private async Task<T> SendAsync<T>(HttpMethod method, string path, string authToken, string body) where T : BaseResponse, new()
        {
            try
            {
                var request = new HttpRequestMessage(method, _baseUrl + path);
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authToken);
                // GET calls pass a null body, so they carry no content and no JSON content type.
                if (body != null)
                {
                    request.Content = new StringContent(body, Encoding.UTF8, "application/json");
                }

                var httpResponse = await _webClient.SendAsync(request).ConfigureAwait(false);
                var json = await httpResponse.Content.ReadAsStringAsync().ConfigureAwait(false);
                var returnVal = JsonConvert.DeserializeObject<T>(json) ?? new T();
                if (!httpResponse.IsSuccessStatusCode && string.IsNullOrEmpty(returnVal.ErrorMessage))
                {
                    returnVal.ErrorMessage = "There was an error while trying to access the account information.";
                }

                return returnVal;
            }
            catch (Exception ex)
            {
                return new T { ErrorMessage = "There was an error while trying to access the account information.", Exception = ex };
            }
        }
    }
}
