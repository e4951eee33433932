/*
 * Data contracts and a client for one keyword search operation, reached through the shared
 * WebServiceProxy base. The reply is deserialized into a SearchResult that holds campgrounds, an
 * optional redirect and a list of matched locations, each of which carries its own campground
 * array.
 */
namespace Renvedor.SearchServices
{
	/// <summary>
	/// Proxy of the campground search web service (SearchServices.asmx).
	/// </summary>
	public partial class SearchServices : Renvedor.WebReferences.WebServiceProxy
	{
		/// <summary>
		/// The second argument is used as the XmlSerializer default namespace for the reply, so it
		/// must match the service's XML.
		/// </summary>
		public SearchServices() : base("SearchServices.asmx", "http://api.example/")
		{
		}

		public SearchResult Search(string sApiKey, string sMobileID, string sKeywords, string[] sAmenities, string[] sAccomodations)
		{
			// The base posts each element of a string array as its own field with the same name,
			// so two amenities become two sAmenities fields; an empty array sends no field, and a
			// null array sends one empty field.
			return Invoke<SearchResult>("Search", "sApiKey", sApiKey, "sMobileID", sMobileID, "sKeywords", sKeywords, "sAmenities", sAmenities, "sAccomodations", sAccomodations);
		}
	}

	public partial class SearchResult
	{
		public Campground[] Campgrounds;
		public Redirect Redirect;
		public SearchLocation[] SearchLocationList;
		/// <summary>
		/// Tells which of the other members is meant to be read, for example Redirect for a
		/// redirect result.
		/// </summary>
		public SearchResultType SearchResultType;
		public double SearchTime;
	}

	public partial class Campground
	{
		public string CampgroundID;
		public string Name;
		public string Alias;
		public double Latitude;
		public double Longitude;
		public string Address;
		public string City;
		public string StateProvince;
		public string CampgroundImage;
		public double Distance;
	}

	public partial class Redirect
	{
		public int KeywordCount;
		public string Keywords;
		public int RedirectID;
		public string RedirectUrl;
		public string SiteID;
	}

	public partial class SearchLocation
	{
		public Campground[] Campgrounds;
		public string[] GoogleGeocodeTypes;
		public int KeywordCount;
		public double Latitude;
		public double Longitude;
		public string Location;
	}

	public enum SearchResultType
	{
		Redirect,
		UnMatchedKeyword,
		Keyword,
		Campground
	}
}
