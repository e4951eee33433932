/*
 * Code-behind for a content view whose XAML markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.ContentViews {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReservationsListing : ContentView {
        public ReservationsListing() {
            // Builds the child elements declared in the XAML.
            InitializeComponent();
        }
    }
}
