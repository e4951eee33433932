/*
 * Turns taps and button clicks on bound campground items into events for the hosting page. Each
 * handler reads the sender's BindingContext as a CampgroundListItemViewModel and does nothing if
 * the sender or its context has another type. Map clicks pass the campground ID as sender, booking
 * clicks pass the button, and item taps pass the view model or navigate directly when no one
 * subscribed.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Renvedor.MobileApplicationV3.ViewModels;

namespace Renvedor.MobileApplicationV3.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CampgroundListing : ContentView
    {
        public event Button_Clicked MapClicked;
        public delegate void Button_Clicked(object sender, EventArgs e);

        public event Button_Clicked BookingClicked;

        public event CampgroundListItem_Tapped Campground_Tapped;
        public delegate void CampgroundListItem_Tapped(object sender, EventArgs e);

        public CampgroundListing()
        {
            InitializeComponent();
        }

        void BtnMap_Clicked(object sender, EventArgs e)
        {
            ImageButton source = sender as ImageButton;
            if (source != null)
            {
                CampgroundListItemViewModel viewModel = source.BindingContext as CampgroundListItemViewModel;
                if (viewModel != null)
                {
                    // The sender argument is the campground ID rather than the button, so
                    // subscribers must read the ID from it.
                    MapClicked?.Invoke(viewModel.CampgroundID, e);
                }
            }
        }

        void BtnBook_Clicked(object sender, EventArgs e)
        {
            ImageButton source = sender as ImageButton;
            if (source != null)
            {
                CampgroundListItemViewModel viewModel = source.BindingContext as CampgroundListItemViewModel;
                if (viewModel != null)
                {
                    // The button itself is passed, so subscribers must read its BindingContext to
                    // learn which campground was chosen.
                    BookingClicked?.Invoke(sender, e);
                }
            }
        }

        void btnCampground_Tapped(object sender, EventArgs e)
        {
            Frame frame = sender as Frame;
            if (frame != null)
            {
                CampgroundListItemViewModel campground = frame.BindingContext as CampgroundListItemViewModel;
                if (campground != null)
                {
                    if (Campground_Tapped != null)
                    {
                        Campground_Tapped(campground, e);
                    }
                    else
                    {
                        // With no subscriber, this opens the campground home page on the main
                        // page's Detail navigation stack, which expects App.Current.MainPage to be
                        // a MainPage.
                        MainThread.BeginInvokeOnMainThread(async () => await (App.Current.MainPage as MainPage).Detail.Navigation.PushAsync(new Campground.HomePage(campground.CampgroundID)));
                    }
                }
            }
        }
    }
}
