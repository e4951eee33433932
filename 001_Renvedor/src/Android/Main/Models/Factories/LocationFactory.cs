/*
 * Copies a Renvedor.ObveTiaServices.Location into the app's own Location model, field for field,
 * with no conversion.
 */
namespace Renvedor.Mobile.Models.Factories
{
	public class LocationFactory
	{
		/// <summary>
		/// A null sasLocation throws NullReferenceException on the first member read.
		/// </summary>
		public static Location Construct(Renvedor.ObveTiaServices.Location sasLocation)
        {
			return new Location()
            {
				LocationID = sasLocation.LocationID,
				Address = sasLocation.Address,
				AddressPrefix = sasLocation.AddressPrefix,
				AddressSuffix = sasLocation.AddressSuffix,
				City = sasLocation.City,
				Country = sasLocation.Country,
				Latitude = sasLocation.Latitude,
				Longitude = sasLocation.Longitude,
				PostalCode = sasLocation.PostalCode,
				State = sasLocation.State,
				Telephone = sasLocation.Telephone
			};
        }
	}
}
