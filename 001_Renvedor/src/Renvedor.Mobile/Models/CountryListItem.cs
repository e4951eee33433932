/*
 * Serializable pair of a country name and its country code.
 */
namespace Renvedor.Mobile.Models
{
	[System.Serializable()]
	public class CountryListItem
	{
		public string Country { get; set; }
		
		public string CountryCode { get; set; }
	}
}
