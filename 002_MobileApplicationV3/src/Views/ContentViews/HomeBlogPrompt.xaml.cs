/*
 * Shows a home-screen blog prompt. Its learn-more button is made visible only when the device
 * profile reports a connection or Wi-Fi, and tapping it opens the blog in the browser. At
 * construction, and on every display change, three setters size the layout, label font and CTA
 * padding from accessibility settings. Each setter queues its own update on the main thread.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

using Renvedor.MobileApplicationV3.Helpers;
using System.Threading.Tasks;
using Renvedor.MobileApplicationV3.Models;

namespace Renvedor.MobileApplicationV3.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeBlogPrompt : ContentView
    {
        private readonly Uri _blogUri = new Uri($"https://company.example/blog/");

        public HomeBlogPrompt()
		{
			InitializeComponent();
            // Re-applies the accessibility-based sizing whenever the main display's metrics
            // change, such as on rotation.
            DeviceDisplay.MainDisplayInfoChanged += OnMainDisplayInfoChanged;
            // DefaultDataBind contains no await, so it runs to completion here and only queues UI
            // work.
            DefaultDataBind().ConfigureAwait(false);
        }

        private async Task DefaultDataBind()
        {
            var deviceProfile = RenvedorApp.Current.GetDeviceProfile();

            // Returns only when both flags are false; either one alone is enough to continue.
            if (!deviceProfile.HasConnection && !deviceProfile.IsWifiConnected) { return; }

            MainThread.BeginInvokeOnMainThread(() => {

                //ensure that the LearnMoreBtn visibility is set to true when there is internet connection or wifi
                LearnMoreBtn.IsVisible = true;

                SetHomeBlogPromptLayout();
                SetBlogHomePromptFontSize();
                SetCtaLabelPadding();
            });
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var deviceProfile = RenvedorApp.Current.GetDeviceProfile();

            if (!deviceProfile.HasConnection && !deviceProfile.IsWifiConnected) { return; }

            MainThread.BeginInvokeOnMainThread(async () => {
                // The button stays disabled while OpenAsync is pending and is re-enabled once it
                // completes.
                LearnMoreBtn.IsEnabled = false;
                await Browser.OpenAsync(_blogUri);
                LearnMoreBtn.IsEnabled = true;
            });
        }

        private void OnMainDisplayInfoChanged(object sender, DisplayInfoChangedEventArgs e)
        {
            // Unlike the constructor path, this resizes without checking connectivity.
            SetHomeBlogPromptLayout();
            SetBlogHomePromptFontSize();
            SetCtaLabelPadding();
        }

        private void SetHomeBlogPromptLayout()
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // Accessible font sizes get a height of 300 instead of 250.
                HomeBlogPromptLayout.HeightRequest = AccessibilityHelper.HasAccessibleFontSizes ? 300 : 250;
            });
        }

        private void SetBlogHomePromptFontSize()
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                BlogHomePromptLabel.FontSize = AccessibilityHelper.GetButtonLabelFontSize();
            });
        }

        private void SetCtaLabelPadding()
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                CtaLabel.Padding = AccessibilityHelper.GetLabelPaddingWithIcon();
            });
        }
    }
}
