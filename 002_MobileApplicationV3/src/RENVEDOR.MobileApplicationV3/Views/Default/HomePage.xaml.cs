using Renvedor.MobileApplicationV3.ViewModels;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Default
{
    public partial class HomePage : ContentPage
    {
    }
}
