/*
 * Builds a bottom-tabbed page of campground reviews: one tab shows the full list and three tabs
 * each show the reviews whose site type category code matches one value. Each tab page gets its
 * list in its constructor and a font glyph icon. A null list adds no tabs.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Campground.Reviews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReviewsTabbedPage : Xamarin.Forms.TabbedPage
    {
        public ReviewsTabbedPage(List<Models.Review> reviews)
        {
            // Android toolbar placement is set before InitializeComponent; disabling swipe paging
            // means tabs change only by tapping.
            On<Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);
            On<Android>().SetIsSwipePagingEnabled(false);
            InitializeComponent();

            // A null list leaves the tabbed page with no children.
            if (reviews != null)
            {
                Children.Add(new AllReviewsPage(reviews)
                {
                    IconImageSource = new FontImageSource
                    {
                        FontFamily = "FontAwesomeRegular",
                        Glyph = "\uF6BA",
                    },
                });

                // Codes match exactly and case-sensitively, so reviews coded R, R, T and X give
                // two RV reviews, one tent, no lodging and four in All.
                Children.Add(new RvReviewsPage(reviews.FindAll(x => x.SiteTypeCategoryCode == "R").ToList())
                {
                    IconImageSource = new FontImageSource
                    {
                        FontFamily = "FontAwesomeRegular",
                        Glyph = "\uF7BE",
                    },
                });

                Children.Add(new TentReviewsPage(reviews.FindAll(x => x.SiteTypeCategoryCode == "T").ToList())
                {
                    IconImageSource = new FontImageSource
                    {
                        FontFamily = "FontAwesomeRegular",
                        Glyph = "\uF6BB",
                    },
                });

                Children.Add(new LodgingReviewsPage(reviews.FindAll(x => x.SiteTypeCategoryCode == "K").ToList())
                {
                    IconImageSource = new FontImageSource
                    {
                        FontFamily = "FontAwesomeRegular",
                        Glyph = "\uF80A",
                    },
                });
            }
        }
    }
}
