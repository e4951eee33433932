/*
 * Code-behind for a compiled XAML content view that exposes its named stack layout so callers can
 * change its children directly.
 */
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Campground
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CampgroundRecreationView : ContentView
	{
		public CampgroundRecreationView()
		{
			InitializeComponent();
		}

		public StackLayout RecreationCollection => collectionRecreation;
	}
}
