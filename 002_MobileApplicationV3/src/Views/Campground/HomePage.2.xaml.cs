using Renvedor.MobileApplicationV3.Data;
using Renvedor.MobileApplicationV3.Interfaces;
using Renvedor.MobileApplicationV3.Resx;
using Renvedor.MobileApplicationV3.Services.Dapr;
using Renvedor.MobileApplicationV3.Services.Firebase;
using Renvedor.MobileApplicationV3.Utilities;
using Renvedor.MobileApplicationV3.Utilities.Binding;
using Renvedor.MobileApplicationV3.ViewModels;
using Renvedor.MobileApplicationV3.Views.Menu;
using Renvedor.MobileApplicationV3.Views.Popupss;

using Polly;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Campground
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
    }
}
