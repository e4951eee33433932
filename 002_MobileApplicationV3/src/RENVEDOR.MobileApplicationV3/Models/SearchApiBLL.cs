/*
 * Runs a keyword search of campground locations over HTTP and parses the XML reply into a
 * SearchResponse. Failures do not throw: a non-success status, a null reply or any exception,
 * parsing included, comes back as a response with a fixed error message, and the exception is
 * attached when there is one.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.Xml.Linq;
using Renvedor.MobileApplicationV3.Models.Factories;
using Renvedor.MobileApplicationV3.Models.Rest;

namespace Renvedor.MobileApplicationV3.Models
{
    public class SearchApiBLL : BaseApiBLL
    {
        public SearchApiBLL(DeviceProfile deviceProfile, IErrorLogger errorLogger, string baseUrl)
            : base(deviceProfile, errorLogger, baseUrl)
        {
        }

        public async Task<SearchResponse> SearchAsync(string searchText)
        {
            SearchResponse returnVal = null;

            try
            {
                // The keywords are URL-encoded so spaces and symbols survive the query string; for
                // example, "lake view" is sent as "lake+view".
                var request = string.Concat(_baseUrl, "/SearchLocations?sApiKey=", AppSettings.ApiKey, "&sKeywords=", WebUtility.UrlEncode(searchText));
                var httpResponse = await _webClient.GetAsync(request).ConfigureAwait(false);

                // A null response fails this test as well and falls into the error branch.
                if (httpResponse?.IsSuccessStatusCode == true)
                {
                    returnVal = SearchResponseFactory.Construct(XDocument.Parse(await httpResponse.Content.ReadAsStringAsync().ConfigureAwait(false)));
                }
                else
                {
                    returnVal = new SearchResponse { ErrorMessage = "There was an error while trying to search for campgrounds." };
                }
            }
            catch (Exception ex)
            {
                // The exception is kept on the response so callers can inspect it.
                returnVal = new SearchResponse { ErrorMessage = "There was an error while trying to search for campgrounds.", Exception = ex };
            }

            return returnVal;
        }
    }
}
