/*
 * Serializable video entry: identifier, title, thumbnail and the link to the video.
 */
using System;

namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class Video
    {
        public string VideoID { get; set; }
        public string Title { get; set; }
        public string Thumbnail { get; set; }
        public string VideoLink { get; set; }
    }
}
