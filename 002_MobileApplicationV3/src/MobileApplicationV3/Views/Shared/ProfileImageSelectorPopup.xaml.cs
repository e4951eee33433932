/*
 * Lets the user pick a profile avatar from bundled image files, store the choice locally and, when
 * possible, send it to the account. The constructor builds the whole image list once and binds it
 * to the collection view. On appearing, the stored choice is found by comparing image source
 * strings and is preselected. Saving writes the file name first and updates the account only when
 * the user is authenticated and connected. Both buttons close the popup through a shared busy
 * flag, so only the first close request pops the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using Renvedor.MobileApplicationV3.Models;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;

namespace Renvedor.MobileApplicationV3.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileImageSelectorPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Set when a close starts and never cleared, so later cancel or save taps don't pop the
        /// page again.
        /// </summary>
        bool _isBusy = false;

        public event EventHandler<object> OnPopupClosed;
        /// <summary>
        /// Raises OnPopupClosed each time the page disappears, with EventArgs.Empty as the payload.
        /// </summary>
        protected override void OnDisappearing()
        {
            OnPopupClosed?.Invoke(this, EventArgs.Empty);
        }

        List<CachedImage> _avatarImages;
        CachedImage _currentAvatarImage;

        /// <summary>
        /// Each count is one less than the number of images in its group, because the loops below
        /// include the upper bound.
        /// </summary>
        int _numberOfOld = 18;
        int _numberOfCartoonObj = 31;
        int _numberOfCartoonAvatars = 57;

        public ProfileImageSelectorPopup()
        {
            InitializeComponent();

            _avatarImages = LoadImageIntoCache();
            MainThread.BeginInvokeOnMainThread(() =>
            {
                AvatarImagesCollectionView.ItemsSource = _avatarImages;
            });
        }

        protected override async void OnAppearing()
        {
            var profileImage = await RenvedorApp.Current.Preferences.ProfileImage();

            // Matching relies on a file image source's string form being "File: " followed by the
            // file name. If no image matches, nothing is preselected.
            _currentAvatarImage = _avatarImages.FirstOrDefault(x => x.Source.ToString() == $"File: {profileImage}");

            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (_currentAvatarImage != null)
                {
                    AvatarImagesCollectionView.SelectedItem = _currentAvatarImage;
                    AvatarImagesCollectionView.ScrollTo(_currentAvatarImage, null, ScrollToPosition.Start, false);
                }
            });
        }

        private List<CachedImage> LoadImageIntoCache()
        {
            List<CachedImage> images = new List<CachedImage>();
            // The bound is inclusive: with 18, i runs from 1000 to 1018, which gives 19 files.
            for (int i = 1000; i < 1000 + _numberOfOld + 1; i++)
            {
                CachedImage cachedImage = new CachedImage()
                {
                    Source = ImageSource.FromFile($"Avatar_{i.ToString()}.png"),
                    RetryCount = 2
                };
                images.Add(cachedImage);
            }

            // With 31, i runs from 2000 to 2031, which gives 32 images.
            for (int i = 2000; i < 2000 + _numberOfCartoonObj + 1; i++)
            {
                CachedImage cachedImage = new CachedImage()
                {
                    Source = ImageSource.FromFile($"Avatar_{i.ToString()}.png"),
                    RetryCount = 2
                };
                images.Add(cachedImage);
            }

            // With 57, i runs from 3000 to 3057, which gives 58 images.
            for (int i = 3000; i < 3000 + _numberOfCartoonAvatars + 1; i++)
            {
                CachedImage cachedImage = new CachedImage()
                {
                    Source = ImageSource.FromFile($"Avatar_{i.ToString()}.png"),
                    RetryCount = 2
                };
                images.Add(cachedImage);
            }

            return images;
        }

        private void btnCancel_Clicked(object sender, EventArgs e)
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

        private async void btnSave_Clicked(object sender, EventArgs e)
        {
            if (AvatarImagesCollectionView.SelectedItem != null)
            {
                _currentAvatarImage = (CachedImage)AvatarImagesCollectionView.SelectedItem;

                // Strips the "File: " prefix so the stored value is the bare file name, the form
                // that OnAppearing rebuilds for matching.
                var profileImage = _currentAvatarImage.Source.ToString().Replace("File: ", "");

                // The preference is written before the account call, so the local choice holds
                // even when the server update is skipped.
                await RenvedorApp.Current.Preferences.ProfileImage(profileImage);

                var deviceProfile = RenvedorApp.Current.GetDeviceProfile();
                var contentProfile = RenvedorApp.Current.GetContentProfile();

                // Skips the server update when the user is not authenticated or the device has no
                // connection.
                if (await RenvedorApp.Current.IsAuthenticated(deviceProfile, contentProfile) && deviceProfile.HasConnection)
                {
                    AccountsBLL accountsBLL = new AccountsBLL(deviceProfile, contentProfile);
                    await accountsBLL.UpdateProfilePhoto(profileImage);
                }
            }

            // Runs whether or not an item was selected, so saving with no selection just closes
            // the popup, as cancel does.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                if (!_isBusy)
                {
                    _isBusy = true;

                    await Navigation.PopPopupAsync();
                }
            });
        }
    }
}
