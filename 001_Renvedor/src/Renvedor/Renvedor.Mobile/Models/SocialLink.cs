/*
 * Social media link of a given type with its URL.
 */
using System;

namespace Renvedor.Mobile.Models
{
    [Serializable]
    public class SocialLink
    {
        /// <summary>
        /// facebook is value 0, so Type defaults to facebook.
        /// </summary>
        public enum SocialTypes
        {
            facebook,
            twitter,
            googleplus,
            youtube,
            blog,
            pinterest,
            instagram
        }
        public string SocialLinkID { get; set; }
        public SocialTypes Type { get; set; }
        public string LinkUrl { get; set; }
    }
}
