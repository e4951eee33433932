/*
 * Serializable cover photo with IDs, a title, an image URL, a width and height, and four int
 * coordinates X, Y, X2 and Y2.
 */
namespace Renvedor.Mobile.Models
{
    [System.Serializable()]
    public class CoverPhoto
	{
		public string CoverPhotoID { get; set; }

		public string PhotoID { get; set; }

		public string Title { get; set; }

		public int X { get; set; }

		public int Y { get; set; }

		public int X2 { get; set; }

		public int Y2 { get; set; }

		public int Height { get; set; }

		public int Width { get; set; }

		public string ImageUrl { get; set; }

        /// <summary>
        /// Parameterless constructor, which CoverPhotoFactory calls for each parsed photo.
        /// </summary>
        public CoverPhoto()
        {
        }
	}
}
