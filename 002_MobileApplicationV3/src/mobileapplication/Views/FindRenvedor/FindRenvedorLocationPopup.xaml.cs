/*
 * Shows a popup listing search locations, each turned into a list item view model, and passes item
 * taps and cancel clicks to subscribers through two events. Each time it appears, it records a
 * page-load analytics event with the logged-in user's id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Models.Factories;
using Renvedor.MobileApplicationV3.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.FindRenvedor {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FindRenvedorLocationPopup : PopupPage {
		ObservableCollection<FindARenvedorListItemViewModel> _searchLocations;
		public FindRenvedorLocationPopup(List<SearchLocation> searchLocations) {
			InitializeComponent();
			_searchLocations = new ObservableCollection<FindARenvedorListItemViewModel>();

			// The list is bound and filled on the main thread because it drives the UI; items are
			// added in input order, possibly after the constructor returns.
			MainThread.BeginInvokeOnMainThread(() => {
				LocationListing.ItemsSource = _searchLocations;
				RecentSearchFactory recentSearchFactory = new RecentSearchFactory();
				foreach (SearchLocation location in searchLocations) {
					_searchLocations.Add(recentSearchFactory.ConstructViewModel(location));
				}
			});
		}

		public event EventHandler<object> OnCloseTapped;
		public event EventHandler<object> OnLocationTapped;

		protected void LocationItem_Tapped(object sender, EventArgs e) {
			// Subscribers receive the tap's own event arguments, not the tapped view model.
			OnLocationTapped?.Invoke(this, e);
		}
		protected void btnCancel_Clicked(object sender, EventArgs e) {
			// Both sender and argument are this popup.
			OnCloseTapped?.Invoke(this, this);
		}
		protected async override void OnAppearing() {
			// For this class the name is "findkoa_FindRenvedorLocationPopup".
			string eventName = "findkoa_" + GetType().Name;
			string uid = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);
			// A null user id is sent as an empty string.
			AnalyticsHelper.AddPageLoadEvent(eventName, null, uid ?? "");
		}
	}
}
