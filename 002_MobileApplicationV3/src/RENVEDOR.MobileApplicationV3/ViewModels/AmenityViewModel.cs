/*
 * Holds one amenity's text and source; HasAdditional is true only when AdditionalText has
 * non-whitespace content.
 */
namespace Renvedor.MobileApplicationV3.ViewModels
{
    public class AmenityViewModel
    {
        public string Text { get; set; }

        public string AdditionalText { get; set; }
        public string Source { get; set; }

        public bool HasAdditional => !string.IsNullOrWhiteSpace(AdditionalText);
    }
}
