/*
 * Shows the text passed to the constructor in a popup label once the page appears, and closes the
 * popup when the close button is clicked.
 */
using Renvedor.MobileApplicationV3.Resx;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenericTextDisplayPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Held until OnAppearing, where the label is filled.
        /// </summary>
        private String _displayText;
        public GenericTextDisplayPopup(String displayText)
        {
            InitializeComponent();
            _displayText = displayText;
        }

        protected override void OnAppearing()
        {
            // Queues the label update onto the UI thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                displayTextLabel.Text = _displayText;

            });
        }

        private void Close_Clicked(object sender, EventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {

                // Removes the topmost popup from the popup navigation stack.
                await Navigation.PopPopupAsync();
            });
        }
    }
}
