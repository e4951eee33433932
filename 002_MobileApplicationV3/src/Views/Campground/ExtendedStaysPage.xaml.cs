/*
 * Shows extended stays by binding the compiled XAML page to the given view model, and raises
 * OnClosed for subscribers each time the page disappears from view.
 */
using Renvedor.MobileApplicationV3.ViewModels.Campgrounds;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Campground
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExtendedStaysPage : ContentPage
    {
        public ExtendedStaysPage(ExtendedStaysViewModel extendedStayViewModels)
        {
            InitializeComponent();

            BindingContext = extendedStayViewModels;
        }

        public event EventHandler<object> OnClosed;
        protected override void OnDisappearing()
        {
            // The null-conditional call does nothing when no handler is attached; subscribers
            // receive EventArgs.Empty as the object argument.
            this.OnClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
