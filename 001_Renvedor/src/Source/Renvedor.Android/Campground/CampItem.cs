/*
 * Flattens several campground content models into one serializable display record. The record
 * holds a type label, title, HTML description, photo path and up to three detail lines. Each
 * constructor takes the campground alias and ID plus one model and fills only the fields that
 * model supplies, leaving the rest null. Hot deals also get a validity line before the
 * description, terms and a code as details, and a reservation link that carries the code.
 */
using System;

namespace Renvedor.Mobile.AL.Campground
{
	[Serializable]
	public class CampItem
	{
		public string CampgroundID { get; set; }
		public string CampgroundAlias { get; set; }
		public string Type { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
		public string PhotoUrl { get; set; }
		public string Detail1 { get; set; }
		public string Detail2 { get; set; }
		public string Detail3 { get; set; }
		public string ReserveUrl { get; set; }

		public CampItem() 
		{
		}

		public CampItem(string sAlias, string sCampgroundID, Renvedor.Mobile.Models.Activity oObject)
		{
			CampgroundID = sCampgroundID;
			CampgroundAlias = sAlias;
			Type = oObject.Category + " Activity";
			Title = oObject.Title;
			Description = oObject.Description;
			PhotoUrl = oObject.Photo;
		}

		public CampItem(string sAlias, string sCampgroundID, Renvedor.Mobile.Models.Event oObject)
		{
			CampgroundID = sCampgroundID;
			CampgroundAlias = sAlias;
			Type = oObject.Category + " Event";
			Title = oObject.Title;
			Description = oObject.Description;
			// Only events fill Detail1, with the model's date formatted by CampgroundHelper.
			Detail1 = Helpers.CampgroundHelper.FormatEventDate(oObject);
			PhotoUrl = oObject.Photo;
		}

		public CampItem(string sAlias, string sCampgroundID, Renvedor.Mobile.Models.Attraction oObject)
		{
			CampgroundID = sCampgroundID;
			CampgroundAlias = sAlias;
			Type = "Attraction";
			Title = oObject.Title;
			Description = oObject.Description;
			PhotoUrl = oObject.Photo;
		}

		public CampItem(string sAlias, string sCampgroundID, Renvedor.Mobile.Models.HotDeal oObject, string sBaseUrl)
		{
			CampgroundID = sCampgroundID;
			CampgroundAlias = sAlias;
			Type = "HotDeal";
			string sDesc = "";
			// The validity line is added only when the start date does not format to the first
			// fixed string and the end date does not format to the second. The check compares
			// formatted text, so the time of day plays no part.
			if (oObject.ValidStartDate.ToString("MMMM dd, yyyy") != "January 01, 2000")
			{
				if (oObject.ValidEndDate.ToString("MMMM dd, yyyy") != "December 31, 2039")
				{
					sDesc = "<b>Valid: </b>";
					// Equal start and end give a single date, otherwise a start to end range.
					// Either way, two line breaks follow before the deal's own description.
					if (oObject.ValidStartDate == oObject.ValidEndDate)
					{
						sDesc = sDesc + oObject.ValidStartDate.ToString("MMMM dd, yyyy") + "<br /><br />";
					} else {
						sDesc = sDesc + oObject.ValidStartDate.ToString("MMMM dd, yyyy") + " - " + oObject.ValidEndDate.ToString("MMMM dd, yyyy") + "<br /><br />";
					}
				}
			}
			Title = oObject.Title;
			Description = sDesc + oObject.Description;
			Detail1 = oObject.Terms;
			Detail2 = "Use Code: " + oObject.Code;
			PhotoUrl = oObject.Photo;
			// The code is added as a query parameter: a base of x?a=1 becomes x?a=1&code=ABC, and
			// a base of x becomes x?code=ABC.
			if(sBaseUrl.Contains("?")) {
				ReserveUrl = sBaseUrl + "&code=" + oObject.Code;
			} else {
				ReserveUrl = sBaseUrl + "?code=" + oObject.Code;
			}
		}

		public CampItem(string sAlias, string sCampgroundID, Renvedor.Mobile.Models.News oObject)
		{
			CampgroundID = sCampgroundID;
			CampgroundAlias = sAlias;
			Type = "News";
			Title = oObject.Title;
			Description = oObject.Description;
			PhotoUrl = oObject.Photo;
		}

		public CampItem(string sAlias, string sCampgroundID, Renvedor.Mobile.Models.GeneralInformationItem oObject)
		{
			CampgroundID = sCampgroundID;
			CampgroundAlias = sAlias;
			Type = "General Information Item";
			Title = oObject.Title;
			Description = oObject.Description;
		}

	}
}
