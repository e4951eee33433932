/*
 * Shows one blog post by binding a compiled XAML page to the view model passed into its
 * constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Renvedor.MobileApplicationV3.ViewModels.Campgrounds;

namespace Renvedor.MobileApplicationV3.Views.Campground
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BlogDetailPage : ContentPage
    {
        public BlogDetailPage(BlogPostViewModel blogPost)
        {
            InitializeComponent();
            // Bindings on this page and its child elements resolve against the given post.
            BindingContext = blogPost;
        }
    }
}
