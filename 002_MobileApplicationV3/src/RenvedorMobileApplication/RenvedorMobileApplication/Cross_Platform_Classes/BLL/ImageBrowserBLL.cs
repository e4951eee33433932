/*
 * Shows a set of photos in a full-screen browser and lets the user share one. Either constructor
 * stores the photos and at once builds a Stormlion PhotoBrowser whose items point to resized web
 * images. ShowPhotoBrowser then opens that browser at a chosen index. The browser's action button
 * calls back into ActionButtonPressed, which downloads the image, saves it to local app data and
 * hands the file to the platform share sheet on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Forms;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Renvedor.MobileApplicationV3.Helpers;

namespace Renvedor.MobileApplicationV3.Models
{
    public class ImageBrowserBLL
    {

        /// <summary>
        /// Kept in the same order as the browser's items, so a browser index selects the matching
        /// Photo here.
        /// </summary>
        private List<Photo> lPhotos { get; set; }
        /// <summary>
        /// Built once per instance by CreatePhotoBrowser.
        /// </summary>
        private Stormlion.PhotoBrowser.PhotoBrowser pbPhotoBrowser { get; set; }

        public ImageBrowserBLL(List<Photo> photos)
        {
            lPhotos = photos;
            CreatePhotoBrowser();
        }

        public ImageBrowserBLL(Photo photo)
        {
            lPhotos = new List<Photo>() { photo };
            CreatePhotoBrowser();
        }

        private void CreatePhotoBrowser()
        {

            try
            {
                List<Stormlion.PhotoBrowser.Photo> photos = new List<Stormlion.PhotoBrowser.Photo>();


                foreach (Photo photo in lPhotos)
                {
                    // Each photo URL gets this width and quality=60 as query parameters, so the
                    // browser requests images at that size and quality.
                    int maxWidth = PhotoHelper.GetPhotoRequestMaxWidth();
                    // The relative photo URL is joined to AppSettings.BaseImageUrl and then passed
                    // through the platform IUriResolver service.
                    var webUrl = DependencyService.Get<IUriResolver>().GetUriString($"{AppSettings.BaseImageUrl}{photo.Url}?width={maxWidth}&quality=60");

                    photos.Add(new Stormlion.PhotoBrowser.Photo()
                    {
                        Title = photo.Title,
                        URL = webUrl
                    });
                }

                pbPhotoBrowser = new Stormlion.PhotoBrowser.PhotoBrowser
                {
                    Photos = photos,
                    ActionButtonPressed = async index =>
                    {
                        await ActionButtonPressed(index);
                    }                            
                };

            }
            catch (Exception ex)
            {

                
            }
            
        }


        /// <summary>
        /// startIndex is the zero-based position in the photo list to open first.
        /// </summary>
        public void ShowPhotoBrowser(int startIndex = 0)
        {
            pbPhotoBrowser.StartIndex = startIndex;
            pbPhotoBrowser.Show();
        }

        private async Task ActionButtonPressed(int index)
        {
            try
            {
                // Indexes at or past the end of the list are ignored.
                if (lPhotos != null && lPhotos.Count > index)
                {
                    Photo photo = lPhotos[index];

                    //Take the last part of the url for the image name
                    string[] str = photo.Url.Split('/');
                    // For example, "/img/camp/a.jpg" gives "a.jpg". A file of the same name
                    // already in LocalApplicationData is overwritten by WriteAllBytes.
                    var imageName = str[str.Length - 1];

                    var localUrl = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

                    var filePath = System.IO.Path.Combine(localUrl, imageName);

                    var client = new HttpClient();
                    // The copy for sharing is fetched without the width and quality parameters
                    // used for display.
                    var image = await client.GetByteArrayAsync(AppSettings.BaseImageUrl + photo.Url);

                    System.IO.File.WriteAllBytes(filePath, image);

                    // Sharing opens UI, so the request is sent to the main thread; the await above
                    // may resume on another thread.
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await Share.RequestAsync(new ShareFileRequest
                        {
                            Title = photo.Title,
                            File = new ShareFile(filePath)
                        });
                    });

                }




            }
            catch (Exception ex)
            {

                
            }

            


        }
    }
}
