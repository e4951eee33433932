/*
 * Serializable photo album record whose ImageDisplay builds a resized thumbnail address through a
 * platform-resolved IUriResolver.
 */
using System;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class PhotoAlbum
    {
        public string PhotoAlbumID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Image { get; set; }
        public int ImageCount { get; set; }

        /// <summary>
        /// Each read resolves IUriResolver from the Xamarin.Forms DependencyService and appends
        /// Image to AppSettings.BaseImageUrl with height=160 and quality=60 query parameters.
        /// </summary>
        public string ImageDisplay => DependencyService.Get<IUriResolver>().GetUriString($"{AppSettings.BaseImageUrl}{Image}?height=160&quality=60");
    }
}
