/*
 * Parses cover photos from a campground XML element. When a coverphotos element holds any
 * coverphoto children, it reads the alias and the website URL from generalinfo once. It then
 * builds one CoverPhoto per child, converting numeric fields with Convert.ToInt32. Each image URL
 * is the content path from CampgroundsBLL.GetContentPath plus "photos/" plus the file name. An
 * empty list is returned when there are no cover photos.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Renvedor.Mobile.Models
{
	public class CoverPhotoFactory
	{
		public static List<CoverPhoto> Construct (XElement xeCampground)
		{
			CoverPhoto cp = new CoverPhoto ();
			List<CoverPhoto> cps = new List<CoverPhoto> ();

			//Make sure the cover photo xml exists before continuning
			if (xeCampground.Elements ("coverphotos").Any ()) {
				if (xeCampground.Elements ("coverphotos").Elements ("coverphoto").Any ()) {
					// Read only inside the guard. A missing generalinfo, alias, website or url
					// element throws NullReferenceException.
					string sCampgroundID = xeCampground.Element ("generalinfo").Element ("alias").Value.Trim ();
					string sOldUrl = xeCampground.Element ("generalinfo").Element ("website").Element ("url").Value.Trim ();

					// Only the children of the first coverphotos element are read.
					foreach (XElement xeCoverPhoto in xeCampground.Element("coverphotos").Elements ("coverphoto")) {
						cp = new CoverPhoto ();

						cp.CoverPhotoID = xeCoverPhoto.Element ("coverphotoid").Value.ToString ();
						cp.PhotoID = xeCoverPhoto.Element ("photoid").Value.ToString ();
						cp.Title = xeCoverPhoto.Element ("title").Value.Trim ();
						cp.ImageUrl = GetNewImagePath(CampgroundsBLL.GetContentPath(sOldUrl, sCampgroundID), xeCoverPhoto.Element ("imageurl").Value.Trim ());
						// Convert.ToInt32 throws FormatException on non-numeric text but accepts
						// surrounding whitespace. That is why the untrimmed x, y, x2 and y2 values
						// still parse.
						cp.Width = System.Convert.ToInt32 (xeCoverPhoto.Element ("width").Value.Trim ());
						cp.Height = System.Convert.ToInt32 (xeCoverPhoto.Element ("height").Value.Trim ());
						cp.X = System.Convert.ToInt32 (xeCoverPhoto.Element ("x").Value);
						cp.Y = System.Convert.ToInt32 (xeCoverPhoto.Element ("y").Value);
						cp.X2 = System.Convert.ToInt32 (xeCoverPhoto.Element ("x2").Value);
						cp.Y2 = System.Convert.ToInt32 (xeCoverPhoto.Element ("y2").Value);

						cps.Add(cp);
					}
				}
			}

			return cps;
		}

		private static string GetNewImagePath(string sBasePath, string sFileName)
		{
			// Plain concatenation with no separator added: "base/" and "a.jpg" give
			// "base/photos/a.jpg", so the base path must end with a slash.
			return "" + sBasePath + "photos/" + sFileName + "";
		}

		/// <summary>
		/// Returns true when sNewUrl starts with the path built from the campground ID and the old
		/// URL, using the same concatenation.
		/// </summary>
		private static bool IsPhotoMatch(string sCampgroundID, string sOldUrl, string sNewUrl)
		{
			if (sNewUrl.StartsWith(GetNewImagePath(sCampgroundID, sOldUrl)))
			{
				return true;
			}

			return false;
		}
	}
}
