/*
 * Loads the home page layout, binds it to a new view model that is also kept in a field, and gives
 * both campground lists a card template.
 */
using Renvedor.MobileApplicationV3.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Default
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        public HomePage()
        {
            // Must run first, since the named views used below are only created here.
            InitializeComponent();
            BindingContext = _viewModel = new HomePageViewModel();
            NearbyCampgroundsView.ItemTemplate = CreateCampgroundCardTemplate();
            FavoriteCampgroundsView.ItemTemplate = CreateCampgroundCardTemplate();
        }
    }
}
