/*
 * One search result entry: a campground name and ID, with an IsFilterMatch flag.
 */
namespace Renvedor.MobileApplicationV3.Models
{
    public class FindARenvedorResultItem
    {
        public string Name { get; set; }
        public int CampgroundID { get; set; }
        public bool IsFilterMatch { get; set; }
    }
}
