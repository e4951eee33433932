/*
 * Copies a Photo's id, album id, title, description, url and file name into a PhotoViewModel.
 */
using Renvedor.MobileApplicationV3.ViewModels;
using Renvedor.MobileApplicationV3.Models.Objects.Campgrounds;

namespace Renvedor.MobileApplicationV3.Models.Factories
{
    public static class PhotoViewModelFactory
    {
        public static PhotoViewModel Construct(Photo photo, int photoHeight = 160)
        {
            // A null photo yields null rather than an empty view model, so callers must check the
            // result.
            if (photo == null) { return null; }
            return new PhotoViewModel()
            {
                PhotoID = photo.PhotoID,
                PhotoAlbumID = photo.PhotoAlbumID,
                Title = photo.Title,
                Description = photo.Description,
                Url = photo.Url,
                FileName = photo.FileName
            };
        }
    }
}
