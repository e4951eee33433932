/*
 * Page whose markup is compiled, bound to an optional group view model, and which notifies
 * subscribers each time it leaves the screen.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Renvedor.MobileApplicationV3.Resx;
using Renvedor.MobileApplicationV3.ViewModels.Campgrounds;

namespace Renvedor.MobileApplicationV3.Views.Campground
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupsPage : ContentPage
    {
        //###################################################
        public GroupsPage(GroupViewModel groupViewModel)
        {
            // Builds the controls first, so the binding context set afterwards flows down to them.
            InitializeComponent();

            if (groupViewModel != null)
            {
                BindingContext = groupViewModel;
            }
        }

        //###################################################
        public event EventHandler<object> OnClosed;
        protected override void OnDisappearing()
        {
            // Fires on every disappearance, including when another page covers this one, not only
            // on close.
            OnClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
