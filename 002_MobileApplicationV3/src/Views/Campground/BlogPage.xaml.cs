/*
 * Shows the given blog posts in a collection view and raises OnClosed whenever the page
 * disappears, so callers can react after it leaves the screen.
 */
using Renvedor.MobileApplicationV3.ViewModels.Campgrounds;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Campground
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BlogPage : ContentPage
    {
        public event EventHandler<object> OnClosed;

        protected override void OnDisappearing()
        {
            // Raised on every disappearance, not only final closing; the object argument is
            // EventArgs.Empty.
            this.OnClosed?.Invoke(this, EventArgs.Empty);
        }

        public BlogPage(List<BlogPostViewModel> blogPostList)
        {
            this.InitializeComponent();

            // Binds the list on the UI thread, directly if already there.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                this.BlogPostCollectionView.ItemsSource = blogPostList;
            });
        }
    }
}
