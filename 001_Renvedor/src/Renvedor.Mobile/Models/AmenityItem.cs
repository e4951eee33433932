/*
 * Serializable amenity entry with an item name and a description.
 */
namespace Renvedor.Mobile.Models
{
	[System.Serializable()]
	public class AmenityItem
	{
        public string Item { get; set; }

        public string Description { get; set; }
	}
}
