/*
 * Searches availability through a reservations REST endpoint. It posts the request as JSON and
 * turns the reply into a SearchAvailabilityResponse. The one public method never lets a failure
 * escape. A non-success status or any exception returns a response that carries an error message,
 * and for exceptions it also carries the caught exception.
 */
using Renvedor.MobileApplicationV3.Models.Objects;
using Renvedor.MobileApplicationV3.Models.Objects.Rest;
using Renvedor.MobileApplicationV3.Models.Rest;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;


namespace Renvedor.MobileApplicationV3.Models
{
    public class ReservationsApiBLL : ReservationsBaseApiBLL
    {

        public ReservationsApiBLL(DeviceProfile deviceProfile, IErrorLogger errorLogger, string baseUrl) : base(deviceProfile, errorLogger, baseUrl)
        {

        }

        /// <summary>
        /// Callers should check ErrorMessage instead of catching exceptions. On success the
        /// returned object is exactly what JSON deserialization of the body produced.
        /// </summary>
        public async Task<SearchAvailabilityResponse> GetSearchAvailabilityResponseAsync(SearchAvailabilityRequest searchAvailabilityRequest)
        {
            SearchAvailabilityResponse searchavailabilityResponse = null;

            try
            {
                // The address comes from AppSettings.ReservationsBaseApiUrl plus a fixed path.
                var url = $"{AppSettings.ReservationsBaseApiUrl}/reservations/search-availability";

                HttpContent content = new StringContent(JsonConvert.SerializeObject(searchAvailabilityRequest), Encoding.UTF8, "application/json");
                var response = await _webClient.PostAsync(url, content).ConfigureAwait(false);

                // A null response counts as a failure, the same as any non-success status.
                if (response?.IsSuccessStatusCode ?? false)
                {
                    using (var responsestream = await response.Content.ReadAsStreamAsync())
                    {
                        var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                        searchavailabilityResponse = JsonConvert.DeserializeObject<SearchAvailabilityResponse>(body);
                    }


                }
                else
                {
                    // The coalescing keeps any object already built. On this path it is still
                    // null, so a fresh response is created with only ErrorMessage set and no
                    // Exception.
                    searchavailabilityResponse = searchavailabilityResponse ?? new SearchAvailabilityResponse();
                    searchavailabilityResponse.ErrorMessage = "Sorry, there was an error while trying to search for availability information.";
                }
            }
            catch (System.Net.WebException webEX)
            {
                // Network-level failures keep the WebException on the response so callers can
                // inspect it.
                searchavailabilityResponse = searchavailabilityResponse ?? new SearchAvailabilityResponse();
                searchavailabilityResponse.ErrorMessage = "Sorry, there was an error while trying to search for availability information.";
                searchavailabilityResponse.Exception = webEX;
            }
            catch (Exception ex)
            {
                // Any other exception, such as a JSON deserialization error, is recorded the same
                // way with the same message.
                searchavailabilityResponse = searchavailabilityResponse ?? new SearchAvailabilityResponse();
                searchavailabilityResponse.ErrorMessage = "Sorry, there was an error while trying to search for availability information.";
                searchavailabilityResponse.Exception = ex;
            }
            return searchavailabilityResponse;
        }
    }
}
