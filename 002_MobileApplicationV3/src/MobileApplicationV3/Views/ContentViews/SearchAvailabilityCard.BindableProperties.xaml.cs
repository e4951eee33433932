/*
 * Declares the click-handler delegate types and registers the IsMapPage bindable property for
 * SearchAvailabilityCard, so a page can set the flag in XAML or through a binding, and the card
 * responds through a change callback.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Xamarin.CommunityToolkit.UI.Views;
using Rg.Plugins.Popup.Services;
using Renvedor.MobileApplicationV3.ViewModels;

namespace Renvedor.MobileApplicationV3.Views.ContentViews
{
    public partial class SearchAvailabilityCard : ContentView
    {
        public delegate void Button_Clicked(object sender, EventArgs e);
        /// <summary>
        /// Awaitable form of Button_Clicked: the handler returns a Task instead of void.
        /// </summary>
        public delegate Task Button_ClickedAsync(object sender, EventArgs e);

        #region Bindable Properties
        /// <summary>
        /// Defaults to false. TwoWay pushes a value set inside the card back to the bound source,
        /// and IsMapPagePropertyChanged runs when the value changes.
        /// </summary>
        public static readonly BindableProperty IsMapPageProperty =
         BindableProperty.Create(nameof(IsMapPage),
         typeof(bool),
         typeof(SearchAvailabilityCard),
         false,
         BindingMode.TwoWay,
         propertyChanged: IsMapPagePropertyChanged);
        #endregion Bindable Properties
    }
}
