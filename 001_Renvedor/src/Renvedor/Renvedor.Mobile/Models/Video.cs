/*
 * Video entry with title, thumbnail and link.
 */
using System;

namespace Renvedor.Mobile.Models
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
