/*
 * Holds a keyword redirect rule: the keywords, the target URL, a site ID and a keyword count, each
 * stored in a private backing field behind a plain get/set property.
 */
namespace Renvedor.Mobile.Models
{
	public class Redirect
	{
		int _iRedirectID;
		string _sKeywords;
		string _sRedirectUrl;
		string _sSiteID;
		int _iKeywordCount;

		public int RedirectID
		{
			get { return _iRedirectID; }
			set { _iRedirectID = value; }
		}
        public string Keywords
		{
			get { return _sKeywords; }
			set { _sKeywords = value; }
		}
		public string RedirectUrl
		{
			get { return _sRedirectUrl; }
			set { _sRedirectUrl = value; }
		}
		public string SiteID
		{
			get { return _sSiteID; }
			set { _sSiteID = value; }
		}
		public int KeywordCount
		{
			get { return _iKeywordCount; }
			set { _iKeywordCount = value; }
		}
	}
}
