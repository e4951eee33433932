/*
 * Photo belonging to a site type, with title, description, local path, URL and display order.
 */
using System;

namespace Renvedor.Mobile.Models
{
    [Serializable]
    public class SiteImage
    {
        public string SiteTypePhotoID { get; set; }
        public string SiteTypeID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string ImagePath { get; set; }
        public string ImageUrl { get; set; }
        public int OrderNumber { get; set; }
    }
}
