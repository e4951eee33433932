/*
 * Xamarin.Forms page whose layout comes from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Shared.LoadingIndicators
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoadingIndicatorPage : ContentPage
	{
		public LoadingIndicatorPage()
		{
			// Builds the controls declared in the XAML; without this call the page shows nothing.
			InitializeComponent ();
		}
	}
}
