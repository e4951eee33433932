/*
 * Holds one campground entry with its name, details and photo path, and derives a sized photo
 * address from that path.
 */
namespace Renvedor.MobileApplicationV3.Models.ViewModels
{
    public class SubscribedCampgroundViewModel
    {
        public int ID { get; set; }
        public int CampgroundID { get; set; }
        public string Details { get; set; }
        public string Name { get; set; }
        public string Photo { get; set; }
        public int PhotoMaxWidth { get; set; }
        public string PhotoDisplayUrl
        {
            get
            {
                if (Photo == null)
                {
                    return null;
                }
                // Photo is appended directly after the fixed host, so it needs a leading slash.
                // For example, "/p.jpg" with width 400 ends in "/p.jpg?width=400&quality=60". Only
                // null returns null, so an empty Photo still yields an address.
                return $"https://campsites.example{Photo}?width={PhotoMaxWidth}&quality=60";
            }
        }
    }
}
