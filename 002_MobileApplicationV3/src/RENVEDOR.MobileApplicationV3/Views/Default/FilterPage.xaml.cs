/*
 * Code-behind for a Xamarin.Forms page whose layout is defined in XAML and compiled ahead of time;
 * its constructor only loads that layout.
 */
using Renvedor.MobileApplicationV3.Infrastructure;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Renvedor.MobileApplicationV3.Resx;

namespace Renvedor.MobileApplicationV3.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterPage : ContentPage
    {
        public FilterPage()
        {
            // Builds the elements defined in XAML; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
