/*
 * Builds the row template for recent searches: each item becomes a three-column grid with an icon,
 * the location and the nearby locations, and a tap anywhere on the row runs the page view model's
 * command, passing the item's ID.
 */
using Renvedor.MobileApplicationV3.Models.Interfaces;
using Renvedor.MobileApplicationV3.ViewModels;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using _Task = System.Threading.Tasks.Task;

namespace Renvedor.MobileApplicationV3.Views.Default
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FindRenvedorPage : ContentPage, IHasCollectionView
    {
        private DataTemplate CreateRecentSearchTemplate()
        {
            // The factory lambda runs for each item the template is applied to, so every row gets
            // its own controls and bindings.
            return new DataTemplate(() =>
            {
                var icon = new Image();
                icon.SetBinding(Image.SourceProperty, "ImageIcon.Source");

                var location = new Label();
                location.SetBinding(Label.TextProperty, "SearchData.Location");

                var nearbyLocations = new Label();
                nearbyLocations.SetBinding(Label.TextProperty, "SearchData.NearbyLocations");

                var tap = new TapGestureRecognizer();
                // The command is looked up on the nearest ancestor whose binding context is
                // FindRenvedorPageViewModel rather than on the item, and OneTime reads it once.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("RecentSearchItemTappedCommand", BindingMode.OneTime,
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(FindRenvedorPageViewModel))));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "ID");

                // The star middle column takes whatever width the two auto columns leave for the
                // location.
                var grid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    }
                };
                grid.Children.Add(icon, 0, 0);
                grid.Children.Add(location, 1, 0);
                grid.Children.Add(nearbyLocations, 2, 0);
                grid.GestureRecognizers.Add(tap);

                return grid;
            });
        }
    }
}
