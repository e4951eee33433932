/*
 * Virtual tour entry with title, type, thumbnail and file name.
 */
using System;

namespace Renvedor.Mobile.Models
{
    [Serializable]
    public class VirtualTour
    {
        public string VirtualTourID { get; set; }
        public string Title { get; set; }
        public string Type { get; set; }
        public string Thumbnail { get; set; }
        public string FileName { get; set; }
    }
}
