/*
 * Holds one recently viewed search entry for a list row and builds its icon afresh on each read,
 * choosing between a bundled logo and a font glyph by search type.
 */
using System;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.ViewModels
{
    public class FindARenvedorListItemViewModel
    {
        public int ID { get; set; }

        public Models.Objects.Preferences.RecentSearchData SearchData { get; set; }

        public DateTime DateViewed { get; set; }

        public Image ImageIcon
        {
            get
            {
                // Matching is case-insensitive, so "campground" also gets the logo; any other type
                // falls to the glyph. SearchData and its SearchType must be set before this is
                // read, or the call throws.
                if (SearchData.SearchType.Equals("Campground", StringComparison.OrdinalIgnoreCase))
                {
                    return new Image
                    {
                        Source = "renvedor_logo.png"
                    };
                }
                else
                {
                    // The colour is looked up from the app-wide Gray resource, so that key must be
                    // loaded when a row renders.
                    FontImageSource iconSource = new FontImageSource
                    {
                        Glyph = "\uF3C5",
                        Color = (Color)Application.Current.Resources["Gray"],
                        FontFamily = "FontAwesomeSolid"
                    };

                    return new Image
                    {
                        Source = iconSource
                    };
                }
            }
        }
    }
}
