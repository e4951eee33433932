/*
 * Serializable photo record: IDs for the photo and its album, plus title, description, URL and
 * file name.
 */
using System;

namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class Photo
    {
        public string PhotoID { get; set; }
        public string PhotoAlbumID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Url { get; set; }
        public string FileName { get; set; }
    }
}
