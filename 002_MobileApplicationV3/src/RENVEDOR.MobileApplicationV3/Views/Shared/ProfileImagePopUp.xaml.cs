/*
 * Shows the profile image in a popup: on appearing it loads the image from a file path read
 * asynchronously from app preferences, and on disappearing it raises OnPopupClosed. A shared busy
 * flag stops close and edit taps from overlapping.
 */
using FFImageLoading.Forms;

using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;

using System;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileImagePopUp : PopupPage
    {
        /// <summary>
        /// Set by either button before it navigates. Close never clears it, so later taps do
        /// nothing.
        /// </summary>
        private bool _isBusy = false;

        public ProfileImagePopUp()
        {
            InitializeComponent();
        }

        public event EventHandler<object> OnPopupClosed;

        protected override void OnDisappearing()
        {
            // Subscribers receive no data, only EventArgs.Empty.
            OnPopupClosed?.Invoke(this, EventArgs.Empty);
        }
        protected override async void OnAppearing()
        {
            CachedImage image = new CachedImage();
            image.Source = ImageSource.FromFile(await RenvedorApp.Current.Preferences.ProfileImage());
            iUserImage.BindingContext = image;
        }
        private void btnClose_Clicked(object sender, EventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
                {
                    if (!_isBusy)
                    {
                        _isBusy = true;

                        await Navigation.PopPopupAsync();
                    }
                });
        }
        private void btnEditProfileImage_Clicked(object sender, EventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                if (!_isBusy)
                {
                    _isBusy = true;

                    await Navigation.PushPopupAsync(new ProfileImageSelectorPopup());

                    // Cleared once the selector popup has been pushed, not when it closes, so edit
                    // can be tapped again.
                    _isBusy = false;
                }
            });
        }
    }
}
