/*
 * Turns the coverphoto elements under a campground's coverphotos element into CoverPhoto objects
 * and resolves each image name against the campground's content path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Renvedor.MobileApplicationV3.Models
{
	public class CoverPhotoFactory
	{
		public static List<CoverPhoto> Construct(XElement campgroundElement)
		{
			CoverPhoto coverPhoto = new CoverPhoto();
			List<CoverPhoto> returnVal = new List<CoverPhoto>();

			// Returns an empty list when there is no coverphotos element or it has no coverphoto
			// children; only past this check are the generalinfo alias and website URL read.
			if (campgroundElement.Elements("coverphotos").Any() && campgroundElement.Elements("coverphotos").Elements("coverphoto").Any())
			{
				var campgroundID = campgroundElement.Element("generalinfo").Element("alias").Value.Trim();
				var oldImageBase = campgroundElement.Element("generalinfo").Element("website").Element("url").Value.Trim();
				
				foreach (var coverPhotoElement in campgroundElement.Element("coverphotos").Elements("coverphoto"))
				{
					coverPhoto = new CoverPhoto();

					// A missing child element makes .Value throw NullReferenceException, and a
					// non-integer size or coordinate makes Convert.ToInt32 throw FormatException.
					// Neither is caught here, so both reach the caller.
					coverPhoto.CoverPhotoID = coverPhotoElement.Element("coverphotoid").Value.ToString();
					coverPhoto.PhotoID = coverPhotoElement.Element("photoid").Value.ToString();
					coverPhoto.Title = coverPhotoElement.Element("title").Value.Trim();
					coverPhoto.ImageUrl = GetNewImagePath(CampgroundsBLL.GetContentPath(oldImageBase, campgroundID), coverPhotoElement.Element("imageurl").Value.Trim());
					coverPhoto.Width = Convert.ToInt32(coverPhotoElement.Element("width").Value.Trim());
					coverPhoto.Height = Convert.ToInt32(coverPhotoElement.Element("height").Value.Trim());
					coverPhoto.X = Convert.ToInt32(coverPhotoElement.Element("x").Value);
					coverPhoto.Y = Convert.ToInt32(coverPhotoElement.Element("y").Value);
					coverPhoto.X2 = Convert.ToInt32(coverPhotoElement.Element("x2").Value);
					coverPhoto.Y2 = Convert.ToInt32(coverPhotoElement.Element("y2").Value);

					returnVal.Add(coverPhoto);
				}
			}

			return returnVal;
		}

		/// <summary>
		/// Joins the parts without adding a separator, so basePath must end with a slash: 'base/'
		/// and 'a.jpg' give 'base/photos/a.jpg'.
		/// </summary>
		private static string GetNewImagePath(string basePath, string fileName)
		{
			return $"{basePath}photos/{fileName}";
		}

		private static bool IsPhotoMatch(string campgroundId, string oldUrl, string newUrl)
		{
			return newUrl.StartsWith(GetNewImagePath(campgroundId, oldUrl));
		}
	}
}
