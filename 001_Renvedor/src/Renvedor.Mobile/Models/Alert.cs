/*
 * Serializable alert with an ID, a title, a description and an Active flag.
 */
namespace Renvedor.Mobile.Models
{
	[System.Serializable()]
	public class Alert
	{
        public string AlertID { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public bool Active { get; set; }
	}
}
