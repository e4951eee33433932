/*
 * Pairs a photo string with the content section it belongs to. Section defaults to None.
 */
namespace Renvedor.MobileApplicationV3.Models.Objects.Campgrounds
{
    public class AccentPhoto
    {
        public enum ContentCategory
        {
            None,
            Amenities
        }

        public string Photo { get; set; }
        public ContentCategory Section { get; set; }
    }
}
