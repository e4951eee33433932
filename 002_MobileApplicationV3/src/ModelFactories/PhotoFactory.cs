/*
 * Builds photo objects from a campground XML element and maps them to view models. The list
 * overload reads only the first album whose trimmed name equals a fixed string. The single
 * overload searches every album for a url match. Both join a base path from
 * CampgroundsBLL.GetContentPath to the file name through GetNewImagePath.
 */
using System.Linq;
using System.Threading.Tasks;
using Renvedor.MobileApplicationV3.Models.Objects.Campgrounds;
using Renvedor.MobileApplicationV3.ViewModels;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Renvedor.MobileApplicationV3.Models.Factories
{
    public class PhotoFactory
    {
        public static async Task<List<Photo>> Construct(XElement campgroundElement)
        {
            var photos = new List<Photo>();

            // Make sure the proper nodes and not null.
            if (campgroundElement.Elements("photoalbums").Any() && campgroundElement.Elements("photoalbums").Elements("photoalbum").Any() &&
                campgroundElement.Elements("photoalbums").Elements("photoalbum").Elements("photos").Any() && campgroundElement.Elements("photoalbums").Elements("photoalbum").Elements("photos").Elements("photo").Any())
            {
                // The guard only proves that photos exist in some album. The generalinfo alias and
                // website url must also be present, or reading Value on a missing element throws.
                var campgroundAlias = campgroundElement.Element("generalinfo").Element("alias").Value.Trim();
                var campgroundUrl = campgroundElement.Element("generalinfo").Element("website").Element("url").Value.Trim();
                // Take(1) keeps just the first album with the matching name. If no album has that
                // name, the loop runs zero times and an empty list is returned.
                foreach (var photo in campgroundElement.Elements("photoalbums").Elements("photoalbum").Where(pa => pa.Element("name").Value.Trim() == "Our RENVEDOR").Take(1).Elements("photos").Elements("photo"))
                {
                    var photoToAdd = new Photo();

                    photoToAdd.Title = photo.Element("title").Value.Trim();

                    // The base path depends only on the campground, so it is the same for every
                    // photo in the loop.
                    var oldImagePath = CampgroundsBLL.GetContentPath(campgroundUrl, campgroundAlias);

                    photoToAdd.Url = GetNewImagePath(oldImagePath, photo.Element("url").Value.Trim());

                    photoToAdd.Description = photo.Element("description").Value.Trim();
                    photoToAdd.FileName = photo.Element("url").Value.Trim();
                    // Only this overload sets PhotoAlbumID. Each photo needs title, url,
                    // description and photoalbumid children.
                    photoToAdd.PhotoAlbumID = photo.Element("photoalbumid").Value.Trim();
                    photos.Add(photoToAdd);
                }
            }

            return photos;
        }

        public static async Task<Photo> Construct(XElement campgroundElement, string photoUrl)
        {
            var photo = new Photo();

            // Make sure the proper nodes and not null.
            if (campgroundElement.Elements("photoalbums").Any() && campgroundElement.Elements("photoalbums").Elements("photoalbum").Any() &&
                campgroundElement.Elements("photoalbums").Elements("photoalbum").Elements("photos").Any() && campgroundElement.Elements("photoalbums").Elements("photoalbum").Elements("photos").Elements("photo").Any())
            {
                var campgroundId = campgroundElement.Element("generalinfo").Element("id").Value.Trim();

                // Matching ignores case but does not trim the stored url. No match gives null, and
                // more than one match makes SingleOrDefault throw. A failed guard returns the
                // empty Photo created above, so callers can get three kinds of result.
                photo = campgroundElement.Elements("photoalbums").Elements("photoalbum")
                    .Elements("photos").Elements("photo")
                    .Where(x => x.Element("url").Value.ToLower().Equals(photoUrl.ToLower()))
                    .Select(x =>
                    {
                        return new Photo()
                        {
                            Title = x.Element("title").Value.Trim(),
                            Url = GetNewImagePath(CampgroundsBLL.GetContentPath(campgroundElement.Element("generalinfo").Element("website").Element("url").Value.Trim(), campgroundElement.Element("generalinfo").Element("alias").Value.Trim()), x.Element("url").Value.Trim()),
                            Description = x.Element("description").Value.Trim(),
                            FileName = x.Element("url").Value.Trim()
                        };
                    }).SingleOrDefault();
            }

            return photo;
        }

        /// <summary>
        /// Copies each photo, in order, into a view model with the same width. PhotoAlbumID is not
        /// carried over, and an empty list gives an empty list.
        /// </summary>
        public static List<PhotoViewModel> Construct(List<Photo> photos, int photoMaxWidth)
        {
            var photoViewModels = new List<PhotoViewModel>();
            foreach (var photo in photos)
            {
                var photoToAdd = new PhotoViewModel()
                {
                    Title = photo.Title,
                    Description = photo.Description,
                    FileName = photo.FileName,
                    Url = photo.Url,
                    PhotoMaxWidth = photoMaxWidth
                };

                photoViewModels.Add(photoToAdd);
            }

            return photoViewModels;
        }

        /// <summary>
        /// Joins without adding a separator, so basePath must end with one: "base/" and "a.jpg"
        /// give "base/photos/a.jpg".
        /// </summary>
        public static string GetNewImagePath(string basePath, string fileName)
        {
            return $"{basePath}photos/{fileName}";
        }

        /// <summary>
        /// Builds the expected photo path from campgroundId and oldUrl, then tests whether newUrl
        /// begins with it. For example, ("c/", "a.jpg", "c/photos/a.jpg") yields true.
        /// </summary>
        private static async Task<bool> IsPhotoMatchAsync(string campgroundId, string oldUrl, string newUrl)
        {
            var oldImagePath = GetNewImagePath(campgroundId, oldUrl);

            return newUrl.StartsWith(oldImagePath);
        }
    }
}
