/*
 * Shows the photos of one campground album in a collection view and opens a photo browser at the
 * tapped photo. The first OnAppearing fetches the album's photos, queues each onto the bound
 * observable collection on the main thread, and builds the browser from the same list. A tap
 * passes the photo's position in that collection to the browser, so both depend on the same photo
 * order. Every appearance records a page-load analytics event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Models.Factories;
using Renvedor.MobileApplicationV3.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Campground
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoAlbumPage : ContentPage
    {
        /// <summary>
        /// Stays false until the first appearance has loaded data, so later appearances neither
        /// reload nor add the photos a second time.
        /// </summary>
        bool bFirstRun;
        int _campgroundId { get; set; }
        PhotoAlbum Album { get; set; }
        CampgroundsBLL cBLL { get; set; }
        ObservableCollection<PhotoViewModel> ocPhotos { get; set; }
        ImageBrowserBLL ibBLL { get; set; }
        IEventTracker _eventTracker;

        public PhotoAlbumPage(int campgroundId, PhotoAlbum album)
        {
            InitializeComponent();
            this._campgroundId = campgroundId;
            this.Album = album;
            this.ocPhotos = new ObservableCollection<PhotoViewModel>();
            // Binding once here lets later Add calls on the main thread update the view without
            // rebinding.
            this.cvPhotos.ItemsSource = this.ocPhotos;
            _eventTracker = DependencyService.Get<Models.IEventTracker>();
        }

        protected override async void OnAppearing()
        {
            if(!bFirstRun)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    this.AlbumName.Text = Album.Name;
                });

                // Get Data
                cBLL = new CampgroundsBLL(RenvedorApp.Current.GetContentProfile());

                SetPhotos();

                bFirstRun = true;
            }

            string labelName = "campground_" + this.GetType().Name;
            var userID = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);
            // A missing user ID is sent as an empty string.
            AnalyticsHelper.AddPageLoadEvent(labelName,null, userID ?? "");
        }

        void SetPhotos()
        {
            try
            {
                var lPhotos = cBLL.GetCampgroundPhotosByPhotoAlbum(_campgroundId, this.Album.PhotoAlbumID);
                // Adding in list order keeps each view model at the same index as its Photo in
                // lPhotos, which Photo_Tapped relies on.
                foreach(var photo in lPhotos)
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        ocPhotos.Add(PhotoViewModelFactory.Construct(photo, 160));
                    });
                }

                SetPhotoBrowser(lPhotos);
            }
            catch(Exception)
            {

            }
        }

        void Photo_Tapped(Object sender, EventArgs e)
        {
            CachedImage currentObject = sender as CachedImage;
            if(currentObject != null)
            {
                PhotoViewModel photo = currentObject.BindingContext as PhotoViewModel;
                if(photo != null)
                {
                    // IndexOf gives the tapped item's position; for example, tapping the third
                    // photo yields 2, and the browser opens there.
                    ibBLL.ShowPhotoBrowser(ocPhotos.IndexOf(photo));
                }
            }
        }

        void SetPhotoBrowser(List<Photo> lPhotos)
        {
            // With a null or empty list no browser is created.
            if(lPhotos != null && lPhotos.Count > 0)
            {
                ibBLL = new ImageBrowserBLL(lPhotos);
            }
        }
    }
}
