/*
 * Serializable document reference with a path, a title and a content type.
 */
namespace Renvedor.Mobile.Models
{
	[System.Serializable()]
	public class Document
	{
        public string DocumentPath { get; set; }

        public string Title { get; set; }

        public string ContentType { get; set; }
	}
}
