/*
 * Search redirect record that ties keywords to a redirect URL for a site ID and keeps a keyword
 * count. Each property only reads and writes its own private backing field, with no checks, so it
 * behaves like an auto-property.
 */
namespace Renvedor.MobileApplicationV3.Models
{
    public class Redirect
    {
        /// <summary>
        /// SearchResult holds one of these in its Redirect property.
        /// </summary>
        private int _iRedirectID;
        private string _sKeywords;
        private string _sRedirectUrl;
        private string _sSiteID;
        private int _iKeywordCount;

        public int RedirectID {
            get {
                return this._iRedirectID;
            }
            set {
                this._iRedirectID = value;
            }
        }

        public string Keywords {
            get {
                return this._sKeywords;
            }
            set {
                this._sKeywords = value;
            }
        }

        public string RedirectUrl {
            get {
                return this._sRedirectUrl;
            }
            set {
                this._sRedirectUrl = value;
            }
        }

        public string SiteID {
            get {
                return this._sSiteID;
            }
            set {
                this._sSiteID = value;
            }
        }
        public int KeywordCount {
            get {
                return this._iKeywordCount;
            }
            set {
                this._iKeywordCount = value;
            }
        }
    }
}
