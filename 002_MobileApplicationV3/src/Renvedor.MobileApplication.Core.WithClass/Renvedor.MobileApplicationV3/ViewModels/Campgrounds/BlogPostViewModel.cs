/*
 * Holds one campground blog post for display, with derived image URLs, a sort date and a tap
 * command that opens the post's detail page.
 */
using System;
using System.Collections.Generic;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Views.Campground;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.ViewModels.Campgrounds
{
    public class BlogPostViewModel
    {
        public BlogPostViewModel()
        {
            // Pushes a BlogDetailPage for the tapped item onto the flyout's Detail stack; the cast
            // throws if MainPage is not a FlyoutPage.
            BlogTappedCommand = new AsyncCommand<BlogPostViewModel>(async x =>
            {
                await ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new BlogDetailPage(x));
            });
        }
        public IAsyncCommand<BlogPostViewModel> BlogTappedCommand { get; }

        public int ID { get; set; }
        public List<Document> Documents { get; set; }
        public string Title { get; set; }
        public string TitleOverride { get; set; }
        public string MetaDescriptionOverride { get; set; }
        public string Slug { get; set; }
        public string Description { get; set; }
        public string Photo { get; set; }
        public DateTime DateAdded { get; set; }
        public DateTime DatePublished { get; set; }
        public bool UseDatePublishedForSorting { get; set; }
        public int MaxPhotoWidth { get; set; }
        public string CampgroundAlias { get; set; }

        public string PhotoCardDisplayUrl
        {
            // With Photo a.jpg, alias x and width 600 this gives
            // BaseImageUrl/content/campgrounds/x/blogposts/a.jpg?cache=yes&width=600; with no
            // photo it falls back to the image name nophoto_renvedor_logo.
            get => !string.IsNullOrEmpty(Photo) ? $"{AppSettings.BaseImageUrl}/content/campgrounds/{CampgroundAlias}/blogposts/{Photo}?cache=yes&width={MaxPhotoWidth}" : "nophoto_renvedor_logo";
        }

        public string PhotoDisplayUrl
        {
            // Same URL as the card, but an empty string when there is no photo.
            get => !string.IsNullOrEmpty(Photo) ? $"{AppSettings.BaseImageUrl}/content/campgrounds/{CampgroundAlias}/blogposts/{Photo}?cache=yes&width={MaxPhotoWidth}" : "";
        }

        public DateTime OrderDateTime
        {
            // Sorting uses DatePublished only when UseDatePublishedForSorting is set, otherwise
            // DateAdded.
            get => UseDatePublishedForSorting ? DatePublished : DateAdded;
        }
    }
}
