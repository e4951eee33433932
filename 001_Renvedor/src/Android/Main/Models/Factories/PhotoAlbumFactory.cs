/*
 * Reads the photoalbums section of a campground XML element in two ways. Construct summarizes
 * every album with its name, description, id, photo count and a cover image taken from the first
 * photo. GetPhotosByPhotoAlbum expands one album, chosen by id, into full Photo objects. Both
 * build urls through GetNewImagePath, which appends "photos/" and the file name to the path from
 * CampgroundsBLL.GetContentPath.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Renvedor.Mobile.Helpers;

namespace Renvedor.Mobile.Models.Factories
{
	public class PhotoAlbumFactory
	{
		public static List<PhotoAlbum> Construct(XElement xeCampground)
        {
			PhotoAlbum paPhotoAlbum = new PhotoAlbum();
			List<PhotoAlbum> liPhotoAlbum = new List<PhotoAlbum>();
			
            if (xeCampground.Elements("photoalbums").Any() && xeCampground.Elements("photoalbums").Elements("photoalbum").Any())
            {
				string sCampgroundAlias = xeCampground.Element("generalinfo").Element("alias").Value.Trim();
				string sWebsiteUrl = xeCampground.Element("generalinfo").Element("website").Element("url").Value.Trim();
				
                foreach (XElement xePhotoAlbum in xeCampground.Element("photoalbums").Elements("photoalbum"))
                {
					paPhotoAlbum = new PhotoAlbum();
					paPhotoAlbum.Name = xePhotoAlbum.Element("name").Value.Trim();
					paPhotoAlbum.Description = xePhotoAlbum.Element("description").Value.Trim();
					paPhotoAlbum.PhotoAlbumID = xePhotoAlbum.Element("photoalbumid").Value.Trim();
					// The count covers photo elements under every photos child of the album, and
					// the cover uses the first of them in document order.
					paPhotoAlbum.ImageCount = xePhotoAlbum.Elements("photos").Elements("photo").Count();

					if (xePhotoAlbum.Elements("photos").Elements("photo").Any())
					{

						var xe = xePhotoAlbum.Elements("photos").Elements("photo").First();
						if (xe != null)
							paPhotoAlbum.Image = GetNewImagePath(CampgroundsBLL.GetContentPath(sWebsiteUrl, sCampgroundAlias), xe.Element("url").Value.Trim());
					}

					liPhotoAlbum.Add(paPhotoAlbum);
				}
			}
            
			return liPhotoAlbum;
        }

		public static List<Photo> GetPhotosByPhotoAlbum(XElement xeCampground, string sPhotoAlbumID)
		{
			Photo phPhoto;
			List<Photo> liPhoto = new List<Photo>();

			// This guard only checks that some album has photos, not that the requested album
			// does.
			if (xeCampground.Elements("photoalbums").Any()
				&& xeCampground.Elements("photoalbums").Elements("photoalbum").Any()
				&& xeCampground.Elements("photoalbums").Elements("photoalbum").Elements("photos").Any()
				&& xeCampground.Elements("photoalbums").Elements("photoalbum").Elements("photos").Elements("photo").Any())
			{
				string sCampgroundAlias = xeCampground.Element("generalinfo").Element("alias").Value.Trim();
				string sWebsiteUrl = xeCampground.Element("generalinfo").Element("website").Element("url").Value.Trim();

				// The id match is exact and case-sensitive against the trimmed stored id, while
				// sPhotoAlbumID is not trimmed. When no album matches, FirstOrDefault yields null
				// and the Elements call throws NullReferenceException instead of returning an
				// empty list.
				foreach (XElement xePhoto in xeCampground.Elements("photoalbums").Elements("photoalbum").FirstOrDefault(pa => pa.Element("photoalbumid").Value.Trim() == sPhotoAlbumID).Elements("photos").Elements("photo"))
				{
					phPhoto = new Photo();
					phPhoto.Title = xePhoto.Element("title").Value.Trim();
					// Url is the full path, for example base "base/" with url "a.jpg" gives
					// "base/photos/a.jpg", while FileName below keeps only the trimmed "a.jpg".
					phPhoto.Url = GetNewImagePath(CampgroundsBLL.GetContentPath(sWebsiteUrl, sCampgroundAlias), xePhoto.Element("url").Value.Trim());
					phPhoto.Description = xePhoto.Element("description").Value.Trim();
					phPhoto.FileName = xePhoto.Element("url").Value.Trim();
					// The id is read from each photo element itself rather than from the album, so
					// every photo must carry its own photoalbumid child.
					phPhoto.PhotoAlbumID = xePhoto.Element("photoalbumid").Value.Trim();

					liPhoto.Add(phPhoto);
				}
			}

			return liPhoto;
		}
		private static string GetNewImagePath(string sBasePath, string sFileName)
		{
			// As in GroupFactory, no separator is added, so the base path needs its own trailing
			// slash.
			return String.Format("{0}photos/{1}", sBasePath, sFileName);
		}
	}
}
