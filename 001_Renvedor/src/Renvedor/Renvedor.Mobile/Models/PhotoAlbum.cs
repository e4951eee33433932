/*
 * Photo album summary: name, description, cover image and how many images it holds.
 */
using System;

namespace Renvedor.Mobile.Models
{
    [Serializable]
    public class PhotoAlbum
    {
        public string PhotoAlbumID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Image { get; set; }
        public int ImageCount { get; set; }
    }
}
