/*
 * Shows one campground special condition: the constructor stores category, summary, description
 * and alias, appearing fills the labels on the main thread and logs a page-load analytics event,
 * and the share button sends a link built from the alias and lowercased category.
 */
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models;
using Renvedor.MobileApplicationV3.Resx;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Renvedor.MobileApplicationV3.Views.Campground
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SpecialConditionPage
	{
		private IEventTracker _eventTracker;

		private string Alias { get; set; }
		private string SpecialConditionCategory { get; set; }
		private string Summary { get; set; }
		private string Description { get; set; }

		public SpecialConditionPage(string specialConditionCategory, string summary, string description, string alias)
		{
			InitializeComponent();
			Alias = alias;
			SpecialConditionCategory = specialConditionCategory;
			Summary = summary;
			Description = description;

			_eventTracker = DependencyService.Get<IEventTracker>();
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();
			// Not awaited, so the login lookup below runs without waiting for binding;
			// FireAndForgetSafeAsync receives any error.
			DefaultDataBindAsync().FireAndForgetSafeAsync();
			var page = "campground_" + GetType().Name;
			// A null ID is sent to analytics as an empty string.
			var loginId = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);
			AnalyticsHelper.AddPageLoadEvent(page, null, loginId ?? "");
		}

		private async Task DefaultDataBindAsync()
		{
			MainThread.BeginInvokeOnMainThread(() =>
			{
				PageTitleLabel.Text = $"{SpecialConditionCategory} {AppResources.SpecialCondition_Update}";
				SummaryLabel.Text = Summary;
				// Example: "Closed" becomes "<p>Closed</p>".
				DescriptionLabel.Text = $"<p>{Description}</p>";
			});
		}

		private void Share_Clicked(object sender, EventArgs e)
		{
			MainThread.BeginInvokeOnMainThread(async () =>
			{
				ShareTextRequest request = new ShareTextRequest();
				// Example: category "Fire" with alias "x" gives
				// ".../campgrounds/x/special-conditions/fire/#content".
				request.Uri = $"{AppSettings.BaseImageUrl}/campgrounds/{Alias}/special-conditions/{SpecialConditionCategory.ToLowerInvariant()}/#content";
				await Share.RequestAsync(request);
			});
		}
	}
}
