/*
 * Serializable postal address with a phone number and decimal latitude and longitude.
 */
namespace Renvedor.Mobile.Models
{
	[System.Serializable()]
	public class Address
	{
		public string Address1 { get; set; }

		public string Address2 { get; set; }

		public string City { get; set; }

		public string StateProvinceCode { get; set; }

		public string PostalCode { get; set; }

		public string PhoneNumber { get; set; }

		/// <summary>
		/// The coordinates are decimal, the same type as Campground's Latitude and Longitude.
		/// </summary>
		public decimal Latitude { get; set; }

		public decimal Longitude { get; set; }
	}
}
