/*
 * Serializable record holding a background photo's identifier, title and image address.
 */
using System;
namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class BackgroundPhoto
    {
        public string BackgroundPhotoID { get; set; }
        public string Title { get; set; }
        public string ImageUrl { get; set; }
    }
}
