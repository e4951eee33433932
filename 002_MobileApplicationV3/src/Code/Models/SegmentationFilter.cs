/*
 * Pairs a campground segmentation type with a selection flag, and builds a display name from the
 * fixed prefix "RENVEDOR" and the enum member name.
 */
namespace Renvedor.MobileApplicationV3.Models
{
    public class SegmentationFilter
    {
        public SegmentationFilter(Campground.SegmentationTypes segmentation, bool selected)
        {
            Segmentation = segmentation;
            SegmentationSelected = selected;
            DisplayName = $"RENVEDOR {segmentation}";
        }

        public Campground.SegmentationTypes Segmentation { get; set; }
        public string DisplayName { get; set; }
        public bool SegmentationSelected { get; set; }
    }
}
