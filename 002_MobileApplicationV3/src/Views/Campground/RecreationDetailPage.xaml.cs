/*
 * Shows the details of one recreation activity. The constructor takes the first address, link and
 * document the activity carries, makes the matching section visible and binds it, then binds the
 * activity to the main section. The tap and share handlers later read those same stored properties
 * to dial, browse or share, so they act on whatever the constructor chose. When the page appears,
 * it reports a page-load analytics event tagged with the logged-in user, and UI updates are posted
 * to the main thread.
 */
using System;
using System.Linq;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Resx;
using Renvedor.MobileApplicationV3.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Campground
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class RecreationDetailPage : ContentPage
  {
    private readonly Models.IEventTracker       _eventTracker;
    private          ActivityViewModel          Activity { get; set; }
    /// <summary>
    /// Assigned only when the activity has at least one address and stays null otherwise; Link and
    /// Document follow the same rule.
    /// </summary>
    private          Models.Address             Address  { get; set; }
    private          Models.Link                Link     { get; set; }
    private          Models.Document            Document { get; set; }

    public RecreationDetailPage(ActivityViewModel activity)
    {
      InitializeComponent();
      // Only the first entry of each collection is used, and any further addresses, links or
      // documents are ignored.
      if (activity.Addresses.Count > 0)
      {
        Address = activity.Addresses.First();
        // The posted action runs later on the UI thread, possibly after the constructor has
        // returned.
        MainThread.BeginInvokeOnMainThread(() =>
                                           {
                                             slAddress.IsVisible = true;
                                             slAddress.BindingContext = Address;
                                           });
      }

      if (activity.Links.Count > 0)
      {
        Link = activity.Links.First();
        MainThread.BeginInvokeOnMainThread(() =>
                                           {
                                             lLink.IsVisible = true;
                                             lLink.BindingContext = Link;
                                           });
      }

      if (activity.Documents.Count > 0)
      {
        Document = activity.Documents.First();
        MainThread.BeginInvokeOnMainThread(() =>
                                           {
                                             lDocument.IsVisible = true;
                                             lDocument.BindingContext = Document;
                                           });
      }

      Activity = activity;
      MainThread.BeginInvokeOnMainThread(() => slActivity.BindingContext = Activity);

      _eventTracker = DependencyService.Get<Models.IEventTracker>();
    }

    protected override async void OnAppearing()
    {
      // This produces, for example, "campground_RecreationDetailPage"; because it uses GetType, a
      // subclass would report its own name.
      var pageName   = "campground_" + GetType().Name;
      // ConfigureAwait(false) lets the next line run off the UI thread, and a null user ID is sent
      // as an empty string.
      var loggedInID = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);
      Helpers.AnalyticsHelper.AddPageLoadEvent(pageName, null, loggedInID ?? "");
    }

    private void PhoneNumber_Tapped(object sender, EventArgs e)
    {
      //open the phone dialer with the address phone number
      try
      {
        // This dials the number of the first address picked in the constructor.
        PhoneDialer.Open(Address.PhoneNumber);
      }
      catch (ArgumentNullException)
      {
        // An ArgumentNullException from the dialer is reported as the recreation having no phone
        // number.
        MainThread.BeginInvokeOnMainThread(async () => await DisplayAlert("Sorry", "There is no phone number associated with this recreation.", "Close"));
      }
      catch (FeatureNotSupportedException)
      {
        MainThread.BeginInvokeOnMainThread(async () => await DisplayAlert("Sorry", "This device does not support opening of your phone dialer. Please try dialing the phone number.", "Close"));
      }
      catch (Exception)
      {
        // Any other failure falls through to this generic message, after the two specific cases
        // above.
        MainThread.BeginInvokeOnMainThread(async () => await DisplayAlert("Sorry", "There was an error while trying to open your phone dialer, please try again.", "Close"));
      }
    }

    private void Link_Tapped(object sender, EventArgs e)
    {
      //open link in browser
      MainThread.BeginInvokeOnMainThread(async () => await Browser.OpenAsync(Link.Url, BrowserLaunchMode.SystemPreferred).ConfigureAwait(false));
    }

    private void Document_Tapped(object sender, EventArgs e)
    {
      //open document in browser
      MainThread.BeginInvokeOnMainThread(async () => await Browser.OpenAsync(AppSettings.BaseImageUrl + Document.DocumentPath, BrowserLaunchMode.SystemPreferred).ConfigureAwait(false));
    }

    private void Share_Clicked(object sender, EventArgs e)
    {
      MainThread.BeginInvokeOnMainThread(async () =>
                                         {
                                           // The activity's ShareLink is shared as a URI through
                                           // the platform share sheet.
                                           await Share.RequestAsync(new ShareTextRequest
                                                                    {
                                                                      Uri = Activity.ShareLink
                                                                    });
                                         });
    }
  }
}
