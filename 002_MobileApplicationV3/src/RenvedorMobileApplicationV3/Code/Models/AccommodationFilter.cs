/*
 * Pairs an Accommodation with a selected flag, the same pattern AmenityFilter and
 * SegmentationFilter follow.
 */
namespace Renvedor.MobileApplicationV3.Models
{
    public class AccommodationFilter
    {
        public AccommodationFilter(Accommodation accommodation, bool selected)
        {
            Accommodation = accommodation;
            AccommodationSelected = selected;
        }

        public Accommodation Accommodation { get; set; }
        public bool AccommodationSelected { get; set; }

    }
}
