/*
 * Shows amenity view models in one or two equal-width grid columns, taken from two public
 * collections that a caller assigns before calling UpdateBindings. UpdateBindings runs on the main
 * thread. Each call rebuilds the grid's columns, always binds the first stack, and binds the
 * second only when its collection has items.
 */
using Renvedor.MobileApplicationV3.ViewModels;
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Campground
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CampgroundAmenitiesView
    {
        public ObservableCollection<AmenityViewModel> AmenitiesColumn1 { get; set; }
        public ObservableCollection<AmenityViewModel> AmenitiesColumn2 { get; set; }

        public CampgroundAmenitiesView()
        {
            InitializeComponent();

        }

        public void UpdateBindings()
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // A fresh single-column collection replaces the old one, so repeated calls do not
                // pile up extra columns.
                AmenitiesGrid.ColumnDefinitions = new ColumnDefinitionCollection()
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                };

                BindableLayout.SetItemsSource(AmenitiesStackColumn1, AmenitiesColumn1);

                // A null or empty second collection both go to the else branch, which leaves the
                // grid with one column.
                if (AmenitiesColumn2?.Count > 0)
                {
                    AmenitiesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                    BindableLayout.SetItemsSource(AmenitiesStackColumn2, AmenitiesColumn2);

                    AmenitiesStackColumn2.IsVisible = true;
                    // With two columns, the first stack is limited to its own column so it does
                    // not overlap the second.
                    AmenitiesStackColumn1.SetValue(Grid.ColumnSpanProperty, 1);
                }
                else
                {
                    AmenitiesStackColumn1.SetValue(Grid.ColumnSpanProperty, 2);
                }
            });
        }
    }
}
