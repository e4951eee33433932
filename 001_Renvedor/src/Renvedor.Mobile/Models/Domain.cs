/*
 * Serializable domain record: an ID, a URL and whether it is a Vanity or External domain.
 */
using System;

namespace Renvedor.Mobile.Models
{
	[Serializable()]
	public class Domain
	{
		public enum DomainType
		{
			Vanity,
			External
		}

        public string DomainID { get; set; }

		public string Url { get; set; }

		public DomainType Type { get; set; }
	}
}
