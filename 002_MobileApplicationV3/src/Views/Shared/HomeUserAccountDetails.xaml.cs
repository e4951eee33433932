/*
 * Code-behind for a Xamarin.Forms view whose layout comes entirely from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Shared {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeUserAccountDetails : ContentView {
        public HomeUserAccountDetails() {
            // Builds the XAML-defined controls; without this call the view shows nothing.
            InitializeComponent();
        }
    }
}
