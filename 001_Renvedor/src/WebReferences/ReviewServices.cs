namespace Renvedor.ReviewServices
{
	/// <summary>
	/// Proxy of the campground reviews web service (ReviewServices.asmx).
	/// </summary>
	public partial class ReviewServices : Renvedor.WebReferences.WebServiceProxy
	{
		public ReviewServices() : base("ReviewServices.asmx", "http://api.campsite.example/")
		{
		}

		public Review[] GetReviewsPaged(string sAppKey, string sAppID, int iCampgroundID, string sCategory, int iPageNumber, int iPageSize, string sSearch, SortByTypes sbtSortByType, string sSiteType)
		{
			return Invoke<Review[]>("GetReviewsPaged", "sAppKey", sAppKey, "sAppID", sAppID, "iCampgroundID", iCampgroundID, "sCategory", sCategory,
				"iPageNumber", iPageNumber, "iPageSize", iPageSize, "sSearch", sSearch, "sbtSortByType", sbtSortByType, "sSiteType", sSiteType);
		}
	}

	/// <summary>
	/// A review as the service returns it (the fields of the app's own review).
	/// </summary>
	[System.Xml.Serialization.XmlType(AnonymousType = true)]
	public partial class Review : Renvedor.Mobile.Models.Review
	{
	}

	public enum SortByTypes
	{
		DateAdded,
		RatingHighest,
		RatingLowest
	}
}
