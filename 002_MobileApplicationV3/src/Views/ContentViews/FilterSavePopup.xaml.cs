/*
 * Names a campground filter and saves it to the stored preferences. A blank name only shows the
 * error label; otherwise the filter is updated if a stored filter has its ID, or added if none
 * does. The saved filter becomes the app's current filter, OnSaved fires, and the popup closes on
 * the main thread.
 */
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Resx;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.ContentViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FilterSavePopup : PopupPage
	{
		public CampgroundFilter _campgroundFilter;

		/// <summary>
		/// Raised after the filter is stored and made current, before the popup closes.
		/// </summary>
		public event EventHandler<EventArgs> OnSaved;

		public FilterSavePopup(CampgroundFilter campgroundFilter)
		{
			_campgroundFilter = campgroundFilter;
			InitializeComponent();

		}

		private async void btnSaveModal_Clicked(object sender, EventArgs e)
		{
			if(string.IsNullOrWhiteSpace(eFilter.Text))
			{
				lError.IsVisible = true;
			}
			else
			{
				var filters = await RenvedorApp.Current.Preferences.GetCampgroundFiltersAsync();

				_campgroundFilter.Name = eFilter.Text;

				// A stored filter with this ID means an edit; no match means a new filter.
				var currentFilter = filters.Find(x => x.ID.Equals(_campgroundFilter.ID));
				if(currentFilter != null)
				{
					_campgroundFilter.ID = currentFilter.ID;
					await RenvedorApp.Current.Preferences.UpdateCampgroundFilterAsync(_campgroundFilter);
				}
				else
				{
					// Keeping the ID the store returns lets a later save update this filter rather
					// than add it again.
					_campgroundFilter.ID = await RenvedorApp.Current.Preferences.AddCampgroundFilterAsync(_campgroundFilter);
				}

				RenvedorApp.Current.CampgroundFilter = _campgroundFilter;

				OnSaved?.Invoke(this, EventArgs.Empty);
				MainThread.BeginInvokeOnMainThread(async () =>
				{
					await Navigation.PopPopupAsync();
				});

			}
		}

		private void btnCancelModal_Clicked(object sender, EventArgs e)
		{
			MainThread.BeginInvokeOnMainThread(async () =>
			{
				await Navigation.PopPopupAsync();
			});
		}

		/// <summary>
		/// Shows the error label while the text is empty or whitespace.
		/// </summary>
		private void eFilter_TextChanged(object sender, TextChangedEventArgs e)
		{
			MainThread.BeginInvokeOnMainThread(() =>
			{
				lError.IsVisible = string.IsNullOrWhiteSpace(e.NewTextValue);
			});
		}
	}
}
