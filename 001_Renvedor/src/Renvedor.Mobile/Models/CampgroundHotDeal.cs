/*
 * Pairs a campground's int ID, name and alias with one HotDeal, which is created up front so it is
 * never null on a new instance.
 */
namespace Renvedor.Mobile.Models
{
    public class CampgroundHotDeal
    {
        public int CampgroundID { get; set; }

        public string Name { get; set; }

        public string Alias { get; set; }

        public HotDeal HotDeal = new HotDeal();
    }
}
