/*
 * Builds Photo objects from a campground XML element: either the list from one named album, or a
 * single photo chosen by its url. Both Construct overloads first check that a
 * photoalbums/photoalbum/photos/photo path exists somewhere. They then pass the website url and
 * alias from generalinfo to CampgroundsBLL.GetContentPath to get a base path, and join that base
 * with each photo's url through GetNewImagePath.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Renvedor.Mobile.Models;


namespace Renvedor.Mobile.Models.Factories
{
    public class PhotoFactory
    {
        public static List<Photo> Construct(XElement xeCampground)
        {
            List<Photo> lPhotos = new List<Photo>();

            // The chain only proves that some album holds a photo, so the query below can still
            // give an empty list when no album has the expected name.
            if (xeCampground.Elements("photoalbums").Any() &&
                xeCampground.Elements("photoalbums").Elements("photoalbum").Any() &&
                xeCampground.Elements("photoalbums").Elements("photoalbum").Elements("photos").Any() &&
                xeCampground.Elements("photoalbums").Elements("photoalbum").Elements("photos").Elements("photo").Any())
            {

                // Once any photo exists, generalinfo must have alias and website/url children,
                // since .Value is read without null checks.
                string sCampgroundID = xeCampground.Element("generalinfo").Element("alias").Value.Trim();
                string sPresentationUrl = xeCampground.Element("generalinfo").Element("website").Element("url").Value.Trim();
                // Only the first album whose trimmed name equals "Our RENVEDOR" is used, and
                // photos in other albums are left out. Each photo needs title, url, description
                // and photoalbumid children.
                var x = from p in xeCampground.Elements("photoalbums").Elements("photoalbum").Where(pa => pa.Element("name").Value.Trim() == "Our RENVEDOR").Take(1).Elements("photos").Elements("photo")
                        select new Photo
                        {
                            Title = p.Element("title").Value.Trim(),
                            Url = GetNewImagePath(CampgroundsBLL.GetContentPath(sPresentationUrl, sCampgroundID), p.Element("url").Value.Trim()),
                            Description = p.Element("description").Value.Trim(),
                            FileName = p.Element("url").Value.Trim(),
                            PhotoAlbumID = p.Element("photoalbumid").Value.Trim()
                        };
                lPhotos = x.ToList();
            }
            return lPhotos;
        }

        public static Photo Construct(XElement xeCampground, string sPhotoUrl)
        {
            Photo oPhoto = new Photo();
            // If this check fails, the empty Photo made above is returned rather than null.
            if (xeCampground.Elements("photoalbums").Any() && xeCampground.Elements("photoalbums").Elements("photoalbum").Any() && xeCampground.Elements("photoalbums").Elements("photoalbum").Elements("photos").Any() && xeCampground.Elements("photoalbums").Elements("photoalbum").Elements("photos").Elements("photo").Any())
            {    
                // Holds the base content path from GetContentPath, which becomes the prefix of
                // Url.
                string sCampgroundID = CampgroundsBLL.GetContentPath(xeCampground.Element("generalinfo").Element("website").Element("url").Value.Trim(), xeCampground.Element("generalinfo").Element("alias").Value.Trim());
                // Searches photos in every album and compares url with sPhotoUrl
                // case-insensitively, without trimming the stored url. SingleOrDefault gives null
                // on no match and throws if two photos share the url. PhotoAlbumID is not set
                // here.
                oPhoto = xeCampground.Elements("photoalbums").Elements("photoalbum").Elements("photos").Elements("photo").Where(x => x.Element("url").Value.ToLower().Equals(sPhotoUrl.ToLower())).Select(x => new Photo
                                                                                                                                                                   {
                                                                                                                                                                        Title = x.Element("title").Value.Trim(),
                                                                                                                                                                        Url = GetNewImagePath(sCampgroundID, x.Element("url").Value.Trim()),
                                                                                                                                                                        Description = x.Element("description").Value.Trim(),
                                                                                                                                                                        FileName = x.Element("url").Value.Trim()
                                                                                                                                                                   }).SingleOrDefault();
            }
            return oPhoto;
        }

        /// <summary>
        /// Plain concatenation with no separator check, so the base must end with a slash: base
        /// "x/" and "a.jpg" give "x/photos/a.jpg".
        /// </summary>
        public static string GetNewImagePath(string sBasePath, string sFileName)
        {
            return sBasePath + "photos/" + sFileName;
        }

        /// <summary>
        /// True when sNewUrl begins with the path built from sCampgroundID and sOldUrl.
        /// </summary>
        private static bool IsPhotoMatch(string sCampgroundID, string sOldUrl, string sNewUrl)
        {
            return sNewUrl.StartsWith(GetNewImagePath(sCampgroundID, sOldUrl));
        }
    }
}
