/*
 * Holds one general-information entry with optional photo sizing and browser launch options. Its
 * photo address is null when there is no photo, which lets the view hide or replace the image.
 */
using Xamarin.Essentials;

namespace Renvedor.MobileApplicationV3.ViewModels
{
    public class GeneralInformationItemViewModel
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public string Photo { get; set; }

        public int PhotoContainerHeight { get; set; }

        public int PhotoHeight { get; set; }

        public int PhotoContainerWidth { get; set; }

        public int PhotoWidth { get; set; }

        /// <summary>
        /// Kept as a string so it can be bound or converted to an image aspect name.
        /// </summary>
        public string PhotoAspect { get; set; } = "AspectFill"; //Default is aspect fill

        public string PhotoDisplayUrl
        {
            get
            {
                if (!string.IsNullOrEmpty(this.Photo))
                {
                    // The height query comes from PhotoHeight; the width properties are not used
                    // in the address.
                    return $"https://renvedor.example{this.Photo}?h={this.PhotoHeight}&cached=yes&scale=both";
                }
                else
                {
                    return null;
                }
            }
        }

        public BrowserLaunchOptions BrowserLaunchOptions { get; set; }
    }
}
