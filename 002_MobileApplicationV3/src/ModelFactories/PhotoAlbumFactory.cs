/*
 * Turns a campground XML element into album summaries and into per-album photo lists. Both public
 * methods read alias and website url from generalinfo and get a base content path from
 * CampgroundsBLL.GetContentPath. They then append "photos/" and each file name through
 * GetNewImagePath. Element names are matched without a namespace. Required children are read
 * through .Value directly, so a missing one throws NullReferenceException.
 */
using System.Linq;
using Renvedor.MobileApplicationV3.Models.Objects.Campgrounds;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Renvedor.MobileApplicationV3.Models.Factories
{
    public class PhotoAlbumFactory
    {
        public static List<PhotoAlbum> Construct(XElement campgroundElement)
        {
            // Replaced on every loop pass. When there are no albums, the method returns an empty
            // list.
            var photoAlbum = new PhotoAlbum();
            var photoAlbums = new List<PhotoAlbum>();

            // Make sure required nodes exist.
            if (campgroundElement.Elements("photoalbums").Any() && campgroundElement.Elements("photoalbums").Elements("photoalbum").Any())
            {
                // Read only after the guard, so a campground with no albums needs no generalinfo.
                var campgroundAlias = campgroundElement.Element("generalinfo").Element("alias").Value.Trim();
                var campgroundUrl = campgroundElement.Element("generalinfo").Element("website").Element("url").Value.Trim();
                foreach (var photoalbumElement in campgroundElement.Element("photoalbums").Elements("photoalbum"))
                {
                    photoAlbum = new PhotoAlbum();
                    photoAlbum.Name = photoalbumElement.Element("name").Value.Trim();
                    photoAlbum.Description = photoalbumElement.Element("description").Value.Trim();
                    photoAlbum.PhotoAlbumID = photoalbumElement.Element("photoalbumid").Value.Trim();
                    // Counts photo elements under every photos child of this album.
                    photoAlbum.ImageCount = photoalbumElement.Elements("photos").Elements("photo").Count();

                    if (photoalbumElement.Elements("photos").Elements("photo").Any())
                    {
                        // The first photo becomes the album cover; the Any check above means First
                        // cannot throw.
                        var photo = photoalbumElement.Elements("photos").Elements("photo").First();
                        if (photo != null)
                        {
                            var oldImagePath = CampgroundsBLL.GetContentPath(campgroundUrl, campgroundAlias);
                            photoAlbum.Image = GetNewImagePath(oldImagePath, photo.Element("url").Value.Trim());
                        }
                    }

                    photoAlbums.Add(photoAlbum);
                }
            }

            return photoAlbums;
        }

        /// <summary>
        /// Get photos by given photo album id (photoAlbumId)
        /// </summary>
        public static List<Photo> GetPhotosByPhotoAlbum(XElement campgroundElement, string photoAlbumId)
        {
            var photos = new List<Photo>();

            // Make sure the proper nodes and not null.
            if (campgroundElement.Elements("photoalbums").Any() && campgroundElement.Elements("photoalbums").Elements("photoalbum").Any() &&
                campgroundElement.Elements("photoalbums").Elements("photoalbum").Elements("photos").Any() && campgroundElement.Elements("photoalbums").Elements("photoalbum").Elements("photos").Elements("photo").Any())
            {
                var campgroundAlias = campgroundElement.Element("generalinfo").Element("alias").Value.Trim();
                var campgroundUrl = campgroundElement.Element("generalinfo").Element("website").Element("url").Value.Trim();
                // Picks the first album whose trimmed id equals photoAlbumId exactly, with
                // case-sensitive string equality. The id must belong to an album in the element,
                // or the next Elements call receives null.
                foreach (var photo in campgroundElement.Elements("photoalbums").Elements("photoalbum").FirstOrDefault(pa => pa.Element("photoalbumid").Value.Trim() == photoAlbumId).Elements("photos").Elements("photo"))
                {
                    var photoToAdd = new Photo();

                    photoToAdd.Title = photo.Element("title").Value.Trim();

                    var oldImagePath = CampgroundsBLL.GetContentPath(campgroundUrl, campgroundAlias);
                    
                    photoToAdd.Url = GetNewImagePath(oldImagePath, photo.Element("url").Value.Trim());

                    photoToAdd.Description = photo.Element("description").Value.Trim();
                    // Keeps the raw trimmed url value, while Url holds the composed path.
                    photoToAdd.FileName = photo.Element("url").Value.Trim();
                    // Read from each photo's own photoalbumid child, not from the matched album.
                    photoToAdd.PhotoAlbumID = photo.Element("photoalbumid").Value.Trim();
                    photos.Add(photoToAdd);
                }
            }

            return photos;
        }

        private static string GetNewImagePath(string basePath, string fileName)
        {
            // No separator is added, so basePath must end with a slash. Example: "content/x/" and
            // "a.jpg" give "content/x/photos/a.jpg".
            return $"{basePath}photos/{fileName}";
        }
    }
}
