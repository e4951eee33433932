/*
 * Serializable closure period with start and end dates, the element type of Campground.Closures.
 */
namespace Renvedor.Mobile.Models
{
	[System.Serializable()]
	public class Closure
    {
        public string ClosureID { get; set; }

        public System.DateTime StartDate { get; set; }
  
        public System.DateTime EndDate { get; set; }
	}
}
