/*
 * Signs a user in against a token service and looks up the user's identity. LoginAsync sends the
 * email and password with the app's client credentials to the token endpoint. It stores the access
 * token and its expiry time, then calls GetUserInfoAsync with that token to fill in the user ID.
 * Neither method throws from its request code. Failures come back inside the response object as an
 * error message and, for caught exceptions, the exception itself.
 */
using IdentityModel.Client;
using Renvedor.MobileApplicationV3.Models.Rest;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using UserInfoResponse = Renvedor.MobileApplicationV3.Models.Rest.UserInfoResponse;

namespace Renvedor.MobileApplicationV3.Models
{
    public class AuthenticationApiBLL : BaseApiBLL
    {
        #region Constructor

        public AuthenticationApiBLL(DeviceProfile deviceProfile, IErrorLogger errorLogger, string baseUrl)
            : base(deviceProfile, errorLogger, baseUrl)
        {
        }

        #endregion

        #region Login Methods

        public async Task<AuthenticationResponse> LoginAsync(string emailAddress, string password)
        {
            AuthenticationResponse returnVal = new AuthenticationResponse();

            try
            {

                // Uses the resource-owner password grant: the client id, secret and scope come
                // from AppSettings, and the user's credentials are sent as given.
                TokenResponse tokenResponse = await _webClient.RequestPasswordTokenAsync(new PasswordTokenRequest()
                {
                    Address = _baseUrl + "/connect/token",

                    ClientId = AppSettings.SsoClientId,
                    ClientSecret = AppSettings.SsoClientSecret,
                    UserName = emailAddress,
                    Password = password,
                    Scope = AppSettings.SsoClientScope,
                }).ConfigureAwait(false);

                // The server's error description is passed on when it has one; otherwise the
                // caller gets the generic message and no token.
                if (tokenResponse == null || tokenResponse?.IsError == true)
                {
                    returnVal = returnVal ?? new AuthenticationResponse();
                    returnVal.ErrorMessage = !string.IsNullOrWhiteSpace(tokenResponse?.ErrorDescription) ? tokenResponse.ErrorDescription : "There was an error while trying to access the account information.";
                    return returnVal;
                }

                returnVal.Token = tokenResponse.AccessToken;
                // The expiry is local time plus the lifetime in seconds. For example, ExpiresIn of
                // 3600 gives a time one hour from now.
                returnVal.DateTokenExpires = DateTime.Now.AddSeconds(tokenResponse.ExpiresIn);

                // If the user-info lookup fails, login still returns the token and expiry, but
                // UserID is left unset and no error message is recorded.
                UserInfoResponse userInfo = await GetUserInfoAsync(returnVal.Token).ConfigureAwait(false);
                if (userInfo?.Success == true)
                {
                    returnVal.UserID = userInfo.UserID;
                }

            }
            catch (WebException webex)
            {
                returnVal = returnVal ?? new AuthenticationResponse();
                returnVal.ErrorMessage = "There was an error while trying to access the account information.";
                returnVal.Exception = webex;
            }
            catch (Exception ex)
            {
                returnVal = returnVal ?? new AuthenticationResponse();
                returnVal.ErrorMessage = "There was an error while trying to access the account information.";
                returnVal.Exception = ex;
            }

            return returnVal;
        }
        
        #endregion

        #region User Info Methods

        public async Task<UserInfoResponse> GetUserInfoAsync(string authToken)
        {

            UserInfoResponse returnVal = new UserInfoResponse();

            try
            {

                // Sends the access token to the user-info endpoint to find out who the token
                // belongs to.
                IdentityModel.Client.UserInfoResponse userInfo = await _webClient.GetUserInfoAsync(new UserInfoRequest
                {
                    Address = _baseUrl + "/connect/userinfo",

                    Token = authToken
                }).ConfigureAwait(false);

                // A null or error response produces the generic message with no exception
                // attached.
                if (userInfo == null || userInfo?.IsError == true)
                {
                    returnVal = returnVal ?? new UserInfoResponse();
                    returnVal.ErrorMessage = "There was an error while trying to access the account information.";
                    return returnVal;
                }

                // The user ID is the subject claim ("sub") taken from the user-info JSON.
                returnVal.UserID = userInfo.Json.TryGetString("sub");

            }
            catch (WebException webex)
            {
                // returnVal is created before the try block, so the null-coalescing only guards
                // the assignment pattern; the error fields are set on the same object.
                returnVal = returnVal ?? new UserInfoResponse();
                returnVal.ErrorMessage = "There was an error while trying to access the account information.";
                returnVal.Exception = webex;
            }
            catch (Exception ex)
            {
                returnVal = returnVal ?? new UserInfoResponse();
                returnVal.ErrorMessage = "There was an error while trying to access the account information.";
                returnVal.Exception = ex;
            }

            return returnVal;

        }

        #endregion

    }
}
