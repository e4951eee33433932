/*
 * Wraps SearchApiBLL for callers: it builds a client for the search service URL, runs the search
 * and hands back only the result.
 */
using System.Threading.Tasks;

namespace Renvedor.MobileApplicationV3.Models
{
    public class SearchBLL
    {
        private DeviceProfile _deviceProfile;

        public SearchBLL(DeviceProfile deviceProfile, ContentProfile contentProfile)
        {
            _deviceProfile = deviceProfile;
        }

        public async Task<SearchResult> SearchAsync(string searchText)
        {
            var searchResponse = await new SearchApiBLL(_deviceProfile, null, AppSettings.SearchServicesBaseUrl).SearchAsync(searchText).ConfigureAwait(false);
            // Anything but a successful response, a null one included, gives null, so callers must
            // check for null and not for an error.
            return searchResponse?.Success == true ? searchResponse.SearchResult : null;
        }

        public async Task<SearchResult> GetSearchResults(string searchText)
        {
            // Only delegates to SearchAsync.
            return await SearchAsync(searchText).ConfigureAwait(false);
        }
    }
}
