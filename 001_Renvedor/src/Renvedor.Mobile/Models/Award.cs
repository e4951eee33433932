/*
 * Serializable award with an ID, a title, a type and a URL.
 */
namespace Renvedor.Mobile.Models
{
    [System.Serializable()]
    public class Award
    {
		public string AwardID { get; set; }

        public string Title { get; set; }

        public string Type { get; set; }

        public string AwardUrl { get; set; }
	}
}
