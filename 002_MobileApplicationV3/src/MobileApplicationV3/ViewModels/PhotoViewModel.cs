/*
 * Holds one album photo and builds its display address from the shared image base URL, the stored
 * path and a width limit that defaults to 160 pixels.
 */
using Renvedor.MobileApplicationV3.Models;

namespace Renvedor.MobileApplicationV3.ViewModels
{
    public class PhotoViewModel
    {
        public int PhotoMaxWidth { get; set; } = 160;
        public string PhotoID { get; set; }
        public string PhotoAlbumID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Url { get; set; }
        public string FileName { get; set; }

        public string DisplayUrl
        {
            get
            {
                // No empty check: a null Url still yields the base URL with the query.
                return $"{AppSettings.BaseImageUrl}{this.Url}?width={PhotoMaxWidth}&quality=60";
            }
        }
    }
}
