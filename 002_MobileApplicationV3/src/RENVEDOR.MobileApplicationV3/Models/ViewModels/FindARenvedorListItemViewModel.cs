/*
 * Wraps one recent search for a list, with the time it was viewed, and builds its icon on demand.
 * Each read of ImageIcon creates a new Image: campground searches get the logo bitmap, and any
 * other search type gets a gray font glyph.
 */
using System;
using Renvedor.MobileApplicationV3.Models.Objects.Preferences;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Models.ViewModels
{
    public class FindARenvedorListItemViewModel
    {
        public int ID { get; set; }
        public RecentSearchData SearchData { get; set; }
        public DateTime DateViewed { get; set; }
        public Image ImageIcon
        {
            get
            {
                // Throws if SearchData or its SearchType is null; the match ignores case, so
                // "campground" also picks the logo.
                if (SearchData.SearchType.Equals("Campground", StringComparison.OrdinalIgnoreCase))
                {
                    return new Image
                    {
                        Source = "renvedor_logo.png"
                    };
                }
                var fontImageSource = new FontImageSource
                {
                    Glyph = "\uF3C5",
                    Color = (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["Gray"],
                    FontFamily = "FontAwesomeSolid"
                };
                return new Image
                {
                    Source = fontImageSource,
                };
            }
        }
    }
}
