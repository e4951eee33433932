/*
 * Shows a campground's photos and photo albums in two collection views that the user switches
 * between with two bottom tabs. On first appearance it creates the observable collections, binds
 * them on the main thread, builds the campgrounds data object from the app's content profile and
 * loads the albums; every appearance also logs a page-load event. The Photos tab collects photos
 * into view models and rebuilds the image browser, which Photo_Tapped later opens at the tapped
 * position. Tapping an album pushes a page for it, and the page raises OnClosed whenever it
 * disappears.
 */
using FFImageLoading.Forms;

using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Models.Factories;
using Renvedor.MobileApplicationV3.Resx;
using Renvedor.MobileApplicationV3.ViewModels;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Campground
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotosPage : ContentPage
    {
        /// <summary>
        /// Raised from OnDisappearing, so it fires each time the page leaves the screen, including
        /// when another page is pushed over it, not only when it is popped.
        /// </summary>
        public event EventHandler<object> OnClosed;
        protected override void OnDisappearing()
        {
            OnClosed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Becomes true after the first setup, so returning from a pushed page does not rebuild the
        /// collections or reload albums.
        /// </summary>
        private bool bFirstRun = false;
        private int _campgroundId { get; set; }
        private IEventTracker _eventTracker;
        private CampgroundsBLL cBLL { get; set; }
        private ObservableCollection<PhotoViewModel> ocPhotos { get; set; }
        private ObservableCollection<PhotoAlbum> ocPhotoAlbums { get; set; }
        private ImageBrowserBLL ibBLL { get; set; }


        public PhotosPage(int campgroundId)
        {
            InitializeComponent();

            this._campgroundId = campgroundId;
            this._eventTracker = DependencyService.Get<IEventTracker>();
        }

        protected override async void OnAppearing()
        {

            // The collections and cBLL must exist before SetPhotoAlbums runs, because it clears
            // and fills ocPhotoAlbums through cBLL.
            if (!bFirstRun)
            {
                ocPhotos = new ObservableCollection<PhotoViewModel>();
                ocPhotoAlbums = new ObservableCollection<PhotoAlbum>();

                // Items added to the observable collections after this binding still appear, so
                // the queued assignment may run after loading begins.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    cvPhotos.ItemsSource = ocPhotos;
                    cvPhotoAlbums.ItemsSource = ocPhotoAlbums;
                });

                cBLL = new CampgroundsBLL(((RenvedorApp)RenvedorApp.Current).GetContentProfile());

                SetPhotoAlbums();

                bFirstRun = true;
            }

            string sPageName = "campground_" + GetType().Name;
            // After ConfigureAwait(false) the rest may run off the UI thread; a null user ID is
            // sent as an empty string.
            Helpers.AnalyticsHelper.AddPageLoadEvent(sPageName, null, await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false) ?? "");
        }

        /// <summary>
        /// An empty or whitespace album ID means all albums: two albums with 3 and 5 photos give 8
        /// view models, in album order. An exception leaves ocPhotos partly filled and the browser
        /// unchanged.
        /// </summary>
        private void SetPhotos(string sAlbumID = "")
        {
            try
            {
                if (ocPhotos.Count > 0)
                {
                    ocPhotos.Clear();
                }

                List<Photo> lPhotos = new List<Photo>();

                if (string.IsNullOrWhiteSpace(sAlbumID))
                {
                    List<PhotoAlbum> lPhotoAlbums = cBLL.GetCampgroundPhotoAlbums(_campgroundId);

                    foreach (PhotoAlbum photoAlbum in lPhotoAlbums)
                    {
                        List<Photo> lAlbumPhotos = cBLL.GetCampgroundPhotosByPhotoAlbum(this._campgroundId, photoAlbum.PhotoAlbumID);

                        lPhotos.AddRange(lAlbumPhotos);
                    }
                }
                else
                {
                    lPhotos = cBLL.GetCampgroundPhotosByPhotoAlbum(this._campgroundId, sAlbumID);
                }

                foreach (Photo photo in lPhotos)
                {
                    ocPhotos.Add(PhotoViewModelFactory.Construct(photo, 160));
                }

                // The browser gets the same list in the same order as ocPhotos, so an index in
                // ocPhotos picks the matching photo in the browser.
                SetPhotoBrowser(lPhotos);
            }
            catch (Exception e)
            { }
        }

        private void SetPhotoAlbums()
        {
            try
            {

                if (ocPhotoAlbums.Count > 0)
                {
                    ocPhotoAlbums.Clear();
                }

                List<PhotoAlbum> lPhotoAlbums = cBLL.GetCampgroundPhotoAlbums(_campgroundId);

                foreach (PhotoAlbum photoAlbum in lPhotoAlbums)
                {
                    ocPhotoAlbums.Add(photoAlbum);
                }
            }
            catch (Exception e)
            {

            }
        }

        async void Photos_Tapped(object sender, EventArgs e)
        {
            // A black label is taken to mean this tab is already shown, so the reload and view
            // switch are skipped.
            if (PhotoLabel.TextColor != Color.Black)
            {
                SetPhotos();
                SetView("Photos");
            }
        }

        async void Albums_Tapped(object sender, EventArgs e)
        {
            if (AlbumLabel.TextColor != Color.Black)
            {
                SetPhotoAlbums();
                SetView("Albums");
            }
        }

        void Album_Tapped(object sender, EventArgs e)
        {
            // The tapped grid's BindingContext is the album item it displays.
            if (sender is Grid gridItem)
            {
                if (gridItem.BindingContext is PhotoAlbum album)
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await Navigation.PushAsync(new PhotoAlbumPage(this._campgroundId, album));
                    });
                }
            }
        }

        void Photo_Tapped(object sender, EventArgs e)
        {
            if (sender is CachedImage image)
            {
                if (image.BindingContext is PhotoViewModel photo)
                {
                    // The index comes from ocPhotos and relies on the order match set up in
                    // SetPhotos.
                    ibBLL.ShowPhotoBrowser(this.ocPhotos.IndexOf(photo));
                }
            }
        }

        /// <summary>
        /// Any name other than "Albums" selects the photos view.
        /// </summary>
        private void SetView(string sViewName)
        {
            if (sViewName == "Albums")
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    NavigationHelper.MakeBottomButtonActive(AlbumLabel, AlbumHighlightBar);
                    NavigationHelper.MakeBottomButtonInactive(PhotoLabel, PhotoHighlightBar);

                    cvPhotos.IsVisible = false;
                    cvPhotoAlbums.IsVisible = true;
                });
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    NavigationHelper.MakeBottomButtonActive(PhotoLabel, PhotoHighlightBar);
                    NavigationHelper.MakeBottomButtonInactive(AlbumLabel, AlbumHighlightBar);

                    cvPhotoAlbums.IsVisible = false;
                    cvPhotos.IsVisible = true;
                });
            }
        }

        /// <summary>
        /// A null or empty list keeps whichever browser was built before.
        /// </summary>
        private void SetPhotoBrowser(List<Photo> lPhotos)
        {
            if (lPhotos != null && lPhotos.Count > 0)
            {
                ibBLL = new ImageBrowserBLL(lPhotos);
            }
        }
    }
}
