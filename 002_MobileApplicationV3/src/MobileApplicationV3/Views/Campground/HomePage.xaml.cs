/*
 * Code-behind for a Xamarin.Forms page whose XAML-defined layout is compiled at build time and
 * loaded when the page is constructed.
 */
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Campground
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        public HomePage()
        {
            // Builds the XAML tree; named elements stay null until this call completes.
            InitializeComponent();
        }
    }
}
