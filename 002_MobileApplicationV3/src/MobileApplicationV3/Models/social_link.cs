/*
 * Serializable social media link: a URL with a kind from a nested enum of eight lowercase service
 * names.
 */
using System;
namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class SocialLink
    {
        public string SocialLinkID { get; set; }
        public enum SocialTypes
        {
            facebook,
            youtube,
            twitter,
            blog,
            googleplus,
            pinterest,
            instagram,
            tripadvisor
        }
        /// <summary>
        /// An unset Type holds facebook, the first enum member.
        /// </summary>
        public SocialTypes Type { get; set; }
        public string LinkUrl { get; set; }
    }
}
