/*
 * Serializable record of a URL with an ID and a kind taken from a nested two-value enum.
 */
using System;

namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class Domain
    {
        public string DomainID { get; set; }
        public string Url { get; set; }

        public enum DomainType
        {
            Vanity,
            External
        }
        /// <summary>
        /// An unset Type holds Vanity, the enum's first member.
        /// </summary>
        public DomainType Type { get; set; }
    }
}
