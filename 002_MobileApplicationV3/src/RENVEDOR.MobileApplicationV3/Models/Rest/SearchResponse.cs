/*
 * A response carrying one search result.
 */
namespace Renvedor.MobileApplicationV3.Models.Rest
{
    public class SearchResponse : BaseResponse
    {
        public SearchResult SearchResult { get; set; }
    }
}
