/*
 * Wraps the notification-preference and device-registration calls of a remote web service, turning
 * each call into one HTTP request whose outcome is reported through a typed response object rather
 * than a thrown exception. Most methods send a GET to a path added to the inherited base URL, with
 * the API key, this device's ID and any arguments concatenated as query parameters. The add and
 * update methods instead POST a SOAP envelope to the base URL and name the operation with an op
 * query value. Only the two Get methods read the reply body, deserializing it with XmlSerializer;
 * the others look only at the status code. Beyond the static AppSettings.ApiKey and the inherited
 * client, base URL and device profile, the methods share no state and need no call order.
 */
using Renvedor.MobileApplicationV3.Models.Rest;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Renvedor.MobileApplicationV3.Models
{
    /// <summary>
    /// The Push Notifications Api used to work with push notification infrastructure in the Api
    /// </summary>
    public class PushNotificationsApiBLL : BaseApiBLL
    {
        /// <summary>
        /// Passes all three arguments straight to BaseApiBLL; the _webClient, _baseUrl and
        /// _deviceProfile members read by every method below are not declared in this class, so
        /// they come from that base.
        /// </summary>
        public PushNotificationsApiBLL(DeviceProfile deviceProfile, IErrorLogger errorLogger, string baseUrl) : base(deviceProfile, errorLogger, baseUrl)
        {
        }

        /// <summary>
        /// Stores one campground subscription for a subscriber by posting a SOAP request, and
        /// reports success or failure through the returned object instead of throwing.
        /// </summary>
        public async Task<AddNotificationPreferenceResponse> AddNotificationPreference(NotificationPreference notificationPreference)
        {
            AddNotificationPreferenceResponse returnVal = null;
            // string.Format places the values by position: {0} is the API key, and {1} to {4} are
            // the preference's SubscriberID, CampgroundID, SubscriptionType and DeviceType, each
            // written as its ToString text.
            string queryString = string.Format(@"<?xml version=""1.0"" encoding=""utf-8""?>
			  <soap:Envelope xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"">
				  <soap:Body>
					  <AddNotificationPreference xmlns=""http://api.campground-service.example/"">
					  <sApiKey>{0}</sApiKey>
					  <oPref>
						<SubscriberID>{1}</SubscriberID>
						<CampgroundID>{2}</CampgroundID>
						<SubscriptionType>{3}</SubscriptionType>
						<DeviceType>{4}</DeviceType>
					  </oPref>
					</AddNotificationPreference>
				  </soap:Body>
			  </soap:Envelope>", AppSettings.ApiKey, notificationPreference.SubscriberID, notificationPreference.CampgroundID, notificationPreference.SubscriptionType, notificationPreference.DeviceType);
            try
            {
                // The envelope is sent as UTF-8 with media type text/xml, which is the content
                // type used with the SOAP 1.1 envelope namespace declared above.
                var content = new StringContent(queryString, Encoding.UTF8, "text/xml");
                // The operation is picked by the op query value on the base URL itself, not by a
                // path segment as in the GET methods further down.
                var response = await _webClient.PostAsync(_baseUrl + @"?op=AddNotificationPreferences", content);
                // A null response or any status outside 200 to 299 falls to the else branch; the
                // comparison with true is needed because the null-conditional makes the expression
                // a nullable bool.
                if (response?.IsSuccessStatusCode == true)
                {
                    // On success the result is a fresh object with neither ErrorMessage nor
                    // Exception set, so a result with both members empty signals success.
                    returnVal = returnVal ?? new AddNotificationPreferenceResponse();
                }
                else
                {
                    returnVal = returnVal ?? new AddNotificationPreferenceResponse();
                    // RequestMessage is the HttpRequestMessage that produced the response, and its
                    // ToString text (method, URI and headers) is what gets appended to the fixed
                    // message.
                    returnVal.ErrorMessage = "There was an error while adding the notification preference. " + response?.RequestMessage;
                }
            }
            catch (WebException wEx)
            {
                returnVal = returnVal ?? new AddNotificationPreferenceResponse();
                returnVal.ErrorMessage = "There was an error while adding the notification preference.";
                returnVal.Exception = wEx;
            }
            catch (Exception ex)
            {
                // Any other exception, such as a connection failure or a timeout surfaced by the
                // HTTP client as a cancellation, is recorded in the same way.
                returnVal = returnVal ?? new AddNotificationPreferenceResponse();
                returnVal.ErrorMessage = "There was an error while adding the notification preference.";
                returnVal.Exception = ex;
            }
            // The result is non-null on every path, since each branch creates the object when
            // returnVal is still null.
            return returnVal;
        }
        /// <summary>
        /// Asks the service to drop every preference stored for this device, identified by the
        /// profile's DeviceID sent as sUserID; the reply body is not read.
        /// </summary>
        public async Task<DeleteAllNotificationPreferencesResponse> DeleteAllNotificationPreferences()
        {
            DeleteAllNotificationPreferencesResponse returnVal = null;
            try
            {
                // With base URL B, API key K and device ID D, the request goes to
                // B/DeleteAllNotificationPreferences?sApiKey=K&sUserID=D.
                var fullUrl = _baseUrl + @"/DeleteAllNotificationPreferences?sApiKey=" + AppSettings.ApiKey + "&sUserID=" + _deviceProfile.DeviceID;
                var response = await _webClient.GetAsync(fullUrl);
                if (response?.IsSuccessStatusCode == true)
                {
                    returnVal = returnVal ?? new DeleteAllNotificationPreferencesResponse();
                }
                else
                {
                    returnVal = returnVal ?? new DeleteAllNotificationPreferencesResponse();
                    returnVal.ErrorMessage = "There was an error while deleting the notification preferences." + response?.RequestMessage;
                }
            }
            catch (WebException wEx)
            {
                returnVal = returnVal ?? new DeleteAllNotificationPreferencesResponse();
                returnVal.ErrorMessage = "There was an error while deleting the notification preference.";
                returnVal.Exception = wEx;
            }
            catch (Exception ex)
            {
                returnVal = returnVal ?? new DeleteAllNotificationPreferencesResponse();
                returnVal.ErrorMessage = "There was an error while deleting the notification preference.";
                returnVal.Exception = ex;
            }
            return returnVal;
        }

        /// <summary>
        /// Removes the preference for one campground and reuses
        /// DeleteAllNotificationPreferencesResponse as its result type, so callers check the same
        /// ErrorMessage and Exception members as for the bulk delete.
        /// </summary>
        public async Task<DeleteAllNotificationPreferencesResponse> DeleteNotificationPreference(int campgroundId)
        {
            DeleteAllNotificationPreferencesResponse returnVal = null;
            try
            {
                // Convert.ToString renders the integer in decimal, so campgroundId 42 adds
                // &iCampgroundID=42 after the same API key and sUserID pair used by the bulk
                // delete.
                var fullUrl = _baseUrl + @"/DeleteNotificationPreference?sApiKey=" + AppSettings.ApiKey + "&sUserID=" + _deviceProfile.DeviceID + "&iCampgroundID=" + Convert.ToString(campgroundId);
                var response = await _webClient.GetAsync(fullUrl);
                if (response?.IsSuccessStatusCode == true)
                {
                    returnVal = returnVal ?? new DeleteAllNotificationPreferencesResponse();
                }
                else
                {
                    returnVal = returnVal ?? new DeleteAllNotificationPreferencesResponse();
                    returnVal.ErrorMessage = "There was an error while deleting the notification preference." + response?.RequestMessage;
                }
            }
            catch (WebException wEx)
            {
                returnVal = returnVal ?? new DeleteAllNotificationPreferencesResponse();
                returnVal.ErrorMessage = "There was an error while deleting the notification preference.";
                returnVal.Exception = wEx;
            }
            catch (Exception ex)
            {
                returnVal = returnVal ?? new DeleteAllNotificationPreferencesResponse();
                returnVal.ErrorMessage = "There was an error while deleting the notification preference.";
                returnVal.Exception = ex;
            }
            return returnVal;
        }

        /// <summary>
        /// Reads back the stored preference for one campground; unlike the add, update and delete
        /// calls, it parses the reply body into the result.
        /// </summary>
        public async Task<GetNotificationPreferenceResponse> GetNotificationPreference(int campgroundId)
        {
            GetNotificationPreferenceResponse returnVal = null;
            try
            {
                var fullUrl = _baseUrl + @"/GetNotificationPreference?sApiKey=" + AppSettings.ApiKey + "&sUserID=" + _deviceProfile.DeviceID + "&iCampgroundID=" + Convert.ToString(campgroundId);
                var response = await _webClient.GetAsync(fullUrl);
                if (response?.IsSuccessStatusCode == true)
                {
                    // The body is read as a stream, and the using block disposes the stream once
                    // deserialization has finished.
                    using (var stream = await response.Content.ReadAsStreamAsync())
                    {
                        // The serializer expects the body's root element to match the XML mapping
                        // of GetNotificationPreferenceResponse; a body that does not fit makes
                        // Deserialize throw InvalidOperationException, which the general catch
                        // turns into an error result.
                        var serializer = new XmlSerializer(typeof(GetNotificationPreferenceResponse));
                        returnVal = (GetNotificationPreferenceResponse)serializer.Deserialize(stream);
                    }
                }
                else
                {
                    // A non-success status gets only the fixed message here; no request details
                    // are appended, unlike in the methods that do not read the body.
                    returnVal = returnVal ?? new GetNotificationPreferenceResponse();
                    returnVal.ErrorMessage = "There was an error while trying to access the notification preference.";
                }
            }
            catch (WebException wEx)
            {
                returnVal = returnVal ?? new GetNotificationPreferenceResponse();
                returnVal.ErrorMessage = "There was an error while trying to access the notification preference.";
                returnVal.Exception = wEx;
            }
            catch (Exception ex)
            {
                returnVal = returnVal ?? new GetNotificationPreferenceResponse();
                returnVal.ErrorMessage = "There was an error while get the notification preference.";
                returnVal.Exception = ex;
            }
            return returnVal;
        }

        /// <summary>
        /// Follows the same flow as GetNotificationPreference, but asks for all of this device's
        /// preferences, so no campground parameter is sent.
        /// </summary>
        public async Task<GetNotificationPreferencesResponse> GetNotificationPreferences()
        {
            GetNotificationPreferencesResponse returnVal = null;
            try
            {
                var fullUrl = _baseUrl + @"/GetNotificationPreferences?sApiKey=" + AppSettings.ApiKey + "&sUserID=" + _deviceProfile.DeviceID;
                var response = await _webClient.GetAsync(fullUrl);
                if (response?.IsSuccessStatusCode == true)
                {
                    using (var stream = await response.Content.ReadAsStreamAsync())
                    {
                        var serializer = new XmlSerializer(typeof(GetNotificationPreferencesResponse));
                        returnVal = (GetNotificationPreferencesResponse)serializer.Deserialize(stream);
                    }
                }
                else
                {
                    returnVal = returnVal ?? new GetNotificationPreferencesResponse();
                    returnVal.ErrorMessage = "There was an error while trying to access the notification preference.";
                }
            }
            catch (WebException wEx)
            {
                returnVal = returnVal ?? new GetNotificationPreferencesResponse();
                returnVal.ErrorMessage = "There was an error while trying to access the notification preference.";
                returnVal.Exception = wEx;
            }
            catch (Exception ex)
            {
                returnVal = returnVal ?? new GetNotificationPreferencesResponse();
                returnVal.ErrorMessage = "There was an error while get the notification preference.";
                returnVal.Exception = ex;
            }
            return returnVal;
        }

        /// <summary>
        /// Registers this device's push registration ID with the service; the API key, the
        /// profile's DeviceID as sMobileID, the given registrationId and userId all travel as query
        /// parameters.
        /// </summary>
        public async Task<RegisterDeviceResponse> RegisterDevice(string registrationId, PushNotificationsBLL.DeviceType registrationDeviceType, string userId)
        {
            RegisterDeviceResponse returnVal = null;
            try
            {
                // registrationDeviceType is sent twice, as sRegistrationDeviceType and as
                // sDeviceType, each time as the enum member's name from ToString.
                var fullUrl = _baseUrl + @"/RegisterDevice?sApiKey=" + AppSettings.ApiKey + "&sMobileID=" + _deviceProfile.DeviceID + "&sRegistrationID=" + registrationId + "&sRegistrationDeviceType=" + registrationDeviceType.ToString() + "&sDeviceType=" + registrationDeviceType.ToString() + "&sUserID=" + userId;
                var response = await _webClient.GetAsync(fullUrl);
                if (response?.IsSuccessStatusCode == true)
                {
                    returnVal = returnVal ?? new RegisterDeviceResponse();
                }
                else
                {
                    returnVal = returnVal ?? new RegisterDeviceResponse();
                    returnVal.ErrorMessage = "There was an error while register the notification preference." + response?.RequestMessage;
                }
            }
            catch (WebException wEx)
            {
                returnVal = returnVal ?? new RegisterDeviceResponse();
                returnVal.ErrorMessage = "There was an error while trying to access the notification preference.";
                returnVal.Exception = wEx;
            }
            catch (Exception ex)
            {
                returnVal = returnVal ?? new RegisterDeviceResponse();
                returnVal.ErrorMessage = "There was an error while register the notification preference.";
                returnVal.Exception = ex;
            }
            return returnVal;
        }

        /// <summary>
        /// Counterpart of RegisterDevice: it sends the same API key, mobile ID, registration ID and
        /// device type, but no user ID and no separate sDeviceType.
        /// </summary>
        public async Task<UnRegisterDeviceResponse> UnRegisterDevice(string registrationId, PushNotificationsBLL.DeviceType registrationDeviceType)
        {
            UnRegisterDeviceResponse returnVal = null;
            try
            {
                var fullUrl = _baseUrl + @"/UnRegisterDevice?sApiKey=" + AppSettings.ApiKey + "&sMobileID=" + _deviceProfile.DeviceID + "&sRegistrationID=" + registrationId + "&sRegistrationDeviceType=" + registrationDeviceType.ToString();
                var response = await _webClient.GetAsync(fullUrl);
                if (response?.IsSuccessStatusCode == true)
                {
                    returnVal = returnVal ?? new UnRegisterDeviceResponse();
                }
                else
                {
                    returnVal = returnVal ?? new UnRegisterDeviceResponse();
                    returnVal.ErrorMessage = "There was an error while unregister the notification preference." + response?.RequestMessage;
                }
            }
            catch (WebException wEx)
            {
                returnVal = returnVal ?? new UnRegisterDeviceResponse();
                returnVal.ErrorMessage = "There was an error while trying to access the notification preference.";
                returnVal.Exception = wEx;
            }
            catch (Exception ex)
            {
                returnVal = returnVal ?? new UnRegisterDeviceResponse();
                returnVal.ErrorMessage = "There was an error while unregister the notification preference.";
                returnVal.Exception = ex;
            }
            return returnVal;
        }

        /// <summary>
        /// Applies one subscription type to all of this device's preferences; here the device ID is
        /// sent as sMobileID, whereas the delete and get calls send it as sUserID.
        /// </summary>
        public async Task<UpdateAllNotificationPreferencesResponse> UpdateAllNotificationPreferences(PushNotificationsBLL.SubscriptionType subscriptionType)
        {
            UpdateAllNotificationPreferencesResponse returnVal = null;
            try
            {
                // The subscription type is written as its enum member name, just as the device
                // type is in the registration calls.
                var fullUrl = _baseUrl + @"/UpdateAllNotificationPreferences?sApiKey=" + AppSettings.ApiKey + "&sMobileID=" + _deviceProfile.DeviceID + "&sSubscriptionType=" + subscriptionType.ToString();
                var response = await _webClient.GetAsync(fullUrl);
                if (response?.IsSuccessStatusCode == true)
                {
                    returnVal = returnVal ?? new UpdateAllNotificationPreferencesResponse();
                }
                else
                {
                    returnVal = returnVal ?? new UpdateAllNotificationPreferencesResponse();
                    returnVal.ErrorMessage = "There was an error while update the notification preference." + response?.RequestMessage;
                }
            }
            catch (WebException wEx)
            {
                returnVal = returnVal ?? new UpdateAllNotificationPreferencesResponse();
                returnVal.ErrorMessage = "There was an error while trying to access the notification preference.";
                returnVal.Exception = wEx;
            }
            catch (Exception ex)
            {
                returnVal = returnVal ?? new UpdateAllNotificationPreferencesResponse();
                returnVal.ErrorMessage = "There was an error while update the notification preference.";
                returnVal.Exception = ex;
            }
            return returnVal;
        }

        /// <summary>
        /// Builds its envelope with the same layout and positional values as
        /// AddNotificationPreference and returns the same result type; the request differs only in
        /// the op value on the URL.
        /// </summary>
        public async Task<AddNotificationPreferenceResponse> UpdateNotificationPreference(NotificationPreference notificationPreference)
        {
            AddNotificationPreferenceResponse returnVal = null;
            string queryString = string.Format(@"<?xml version=""1.0"" encoding=""utf-8""?>
			  <soap:Envelope xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"">
				  <soap:Body>
					  <AddNotificationPreference xmlns=""http://api.campground-service.example/"">
					  <sApiKey>{0}</sApiKey>
					  <oPref>
						<SubscriberID>{1}</SubscriberID>
						<CampgroundID>{2}</CampgroundID>
						<SubscriptionType>{3}</SubscriptionType>
						<DeviceType>{4}</DeviceType>
					  </oPref>
					</AddNotificationPreference>
				  </soap:Body>
			  </soap:Envelope>", AppSettings.ApiKey, notificationPreference.SubscriberID, notificationPreference.CampgroundID, notificationPreference.SubscriptionType, notificationPreference.DeviceType);
            try
            {
                // The content is built the same way as in the add call: UTF-8 text with media type
                // text/xml.
                var content = new StringContent(queryString, Encoding.UTF8, "text/xml");
                var response = await _webClient.PostAsync(_baseUrl + @"?op=UpdateNotificationPreference", content);
                if (response?.IsSuccessStatusCode == true)
                {
                    returnVal = returnVal ?? new AddNotificationPreferenceResponse();
                }
                else
                {
                    returnVal = returnVal ?? new AddNotificationPreferenceResponse();
                    // As in the add call, a space separates the fixed text from the appended
                    // request message text.
                    returnVal.ErrorMessage = "There was an error while updating the notification preference. " + response?.RequestMessage;
                }
            }
            catch (WebException wEx)
            {
                returnVal = returnVal ?? new AddNotificationPreferenceResponse();
                returnVal.ErrorMessage = "There was an error while trying to access the data revision.";
                returnVal.Exception = wEx;
            }
            catch (Exception ex)
            {
                returnVal = returnVal ?? new AddNotificationPreferenceResponse();
                returnVal.ErrorMessage = "There was an error while trying to update the data revision.";
                returnVal.Exception = ex;
            }
            // As in every other method here, a result object is returned on every path, so callers
            // do not need to handle a thrown exception.
            return returnVal;
        }
    }
}
