/*
 * Checks the Forms app's home dashboard. It covers the tabs, the sections, the prompts and their
 * answers, the weather card, the campground card's buttons and the rating prompt, each in a fresh
 * app session. Guest walks the terms, optional location sharing and guest sign-in; a shared data
 * folder lets one test start the app several times on the same stored state. The assertions match
 * exact fragments of the screen text that App.Run returns and App.Screen holds.
 */
using System;
using System.Globalization;
using System.IO;
using Xunit;

namespace Renvedor.Tests
{
	// The Forms app's home dashboard, its prompts and cards, the weather and the review prompt.
	[Collection("device")]
	public class FormsHomeTests
	{
		// Glyphs of the campground card's buttons (HomeCampgroundCard.xaml): book, favourite, navigate.
		const string Book = "\uf073", Favorite = "\uf004", Navigate = "\uf124";

		// A guest at the end of the first run, near Estes Park CO when sharing the location.
		static App Guest(bool shareLocation, string dataFolder = null)
		{
			App app = App.Forms(dataFolder);
			app.Run("tap AgreeButton");
			if (shareLocation)
			{
				app.Run("gps 40.40 -105.30");
				app.Run("check Share Location");
				app.Run("allow");
			}
			app.Run("tap Continue");
			app.Run("tap Continue as Guest");
			return app;
		}

		[Fact]
		public void HomeOpensTheDashboardWithItsSections()
		{
			using App app = Guest(true);
			// The four tabs are asserted in order, with Home selected right after sign-in.
			Assert.Contains("[0] Tab \"Home\" [selected]\n  [1] Tab \"Find a Renvedor\"\n  [2] Tab \"My Reservations\"\n  [3] Tab \"My Stuff\"", app.Screen);
			// Leaving for About and coming back through the drawer checks that Home also loads its
			// sections when reopened from the menu.
			app.Run("drawer");
			app.Run("tap About");
			app.Run("drawer");
			string screen = app.Run("tap Home");
			Assert.Contains("== HomePage \"Home\"", screen);
			foreach (string section in new[] { "HomePrompts", "WeatherCard", "Label \"Nearby Campgrounds\"", "HomePageVkrPrompt", "HomeBlogPrompt" })
				Assert.Contains(section, screen);
			// Nearby is within 250 miles: Estes Park and Colorado Springs, not Moab.
			Assert.Contains("Label \"Pikes Peak Meadows Renvedor Holiday\"", screen);
			Assert.DoesNotContain("Canyon Springs", screen);
		}

		[Fact]
		public void ThePromptsButtonsAnswerThemAndAGuestWithoutLocationGetsNoWeather()
		{
			using App app = Guest(false);
			// Without a shared location the home shows the notifications and location prompts,
			// each with Allow and Not Now, and no weather view.
			Assert.Contains("Label \"Notifications Are Off\"", app.Screen);
			Assert.Contains("Label \"Share Location\"", app.Screen);
			Assert.Contains("Button \"Allow\"\n    Button \"Not Now\"", app.Screen);
			Assert.DoesNotContain("WeatherTruncatedView", app.Screen);
			// Not Now dismisses only the notifications prompt.
			string screen = app.Run("tap Not Now");
			Assert.DoesNotContain("Notifications Are Off", screen);
			// With that prompt gone, index 0 is the location prompt; picking it requests the
			// coarse location permission, and allowing removes the prompt.
			Assert.Contains("-- permission: ACCESS_COARSE_LOCATION", app.Run("pick DisplayPromptsCollectionView 0"));
			Assert.DoesNotContain("Label \"Share Location\"", app.Run("allow"));
		}

		[Fact]
		public void TheWeatherOfTheNearbyCampgroundExpandsOnTap()
		{
			using App app = Guest(true);
			// The compact weather view names the town of the nearby campground.
			Assert.Contains("WeatherTruncatedView\n        Label \"Estes Park, CO\"", app.Screen);
			string screen = app.Run("tap weather");
			Assert.Contains("WeatherFullSummaryView", screen);
			// The expanded view lists four days starting today, as invariant three-letter day
			// names.
			for (int day = 0; day < 4; day++)
				Assert.Contains("Label \"" + DateTime.Today.AddDays(day).ToString("ddd", CultureInfo.InvariantCulture) + "\"", screen);
			// A second tap collapses the view back to the compact form.
			Assert.Contains("WeatherTruncatedView", app.Run("tap weather"));
		}

		[Fact]
		public void TheMembersUpcomingStayOpensItsDetails()
		{
			using App app = App.Forms();
			app.Run("tap AgreeButton");
			// Signing in needs only Continue after the terms, then the credentials on the sign-in
			// step.
			app.Run("tap Continue");
			app.Run("type EmailAddressEntry jane.camper@example.com");
			app.Run("type PasswordEntry Campfire1!");
			string screen = app.Run("tap LoginButton");
			Assert.Contains("HomeUpcomingStayPrompt", screen);
			// The label is matched without its closing quote, so any text after the name still
			// matches.
			Assert.Contains("Label \"Aspen Ridge Renvedor Journey", screen);
			screen = app.Run("tap View Details");
			Assert.Contains("-- popup ReservationDetailsPopup", screen);
			Assert.Contains("Label \"Nights: 3\"", screen);
		}

		[Fact]
		public void TheRewardsTeaserOpensItsPage()
		{
			using App app = Guest(false);
			// The rewards teaser opens an external rewards page.
			Assert.Contains("-- opened: https://campgrounds.example/value-kard-rewards/", app.Run("tap Purchase or Renew"));
		}

		[Fact]
		public void TheBlogTeaserOpensTheBlog()
		{
			using App app = Guest(false);
			// The blog teaser opens an external blog page.
			Assert.Contains("-- opened: https://company.example/blog/", app.Run("tap Find, Plan, Learn"));
		}

		[Fact]
		public void ACampgroundCardShowsItsDistanceAndOpensBooksFavoritesAndNavigates()
		{
			using App app = Guest(true);
			// From the shared position the nearby card shows 12 miles.
			Assert.Contains("Label \"Estes Park, Colorado •12 miles\"", app.Screen);
			// The Favorite Campgrounds section only appears once a card is favourited, and then
			// holds that card first.
			Assert.DoesNotContain("Favorite Campgrounds", app.Screen);
			string screen = app.Run("tap " + Favorite);
			Assert.Contains("Label \"Favorite Campgrounds\"\nCollectionView #FavoriteCampgroundsView\n  [0] HomeCampgroundCard", screen);
			// Book opens the campground's reserve path.
			Assert.Contains("/campgrounds/aspen-ridge/reserve/", app.Run("tap " + Book));
			app.Run("tap U+F00D");
			// Tapping the card's name opens its campground page; back returns, and Navigate opens
			// the map.
			Assert.Contains("#txtCampgroundName \"Aspen Ridge Renvedor Journey\"", app.Run("tap Aspen Ridge Renvedor Journey"));
			app.Run("back");
			Assert.Contains("== MapPage", app.Run("tap " + Navigate));
		}

		[Fact]
		public void AfterFiveStartsTheReviewPromptLeadsToTheStoreOrToFeedback()
		{
			// The data folder keeps the app's stored state between starts: Guest is the first
			// start and the loop adds starts 2 to 4, so the next start is the fifth.
			string dataFolder = App.NewDataFolder();
			Guest(false, dataFolder).Dispose();
			for (int start = 2; start < 5; start++)
				App.Forms(dataFolder).Dispose();
			// The folder is copied file by file, keeping its subfolders, so that the fifth start
			// can be taken twice from identical state, once answering Yes and once No.
			string copy = App.NewDataFolder();
			foreach (string file in Directory.GetFiles(dataFolder, "*", SearchOption.AllDirectories))
			{
				string target = Path.Combine(copy, Path.GetRelativePath(dataFolder, file));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(file, target);
			}
			using (App app = App.Forms(dataFolder))
			{
				// The fifth start shows the prompt without any command.
				Assert.Contains("Label \"Enjoying the App?\"", app.Screen);
				app.Run("tap Yes");
				// Rating leads to the app's store listing.
				Assert.Contains("-- opened: market://details?id=com.renvedor.mobileapplicationv3", app.Run("tap Rate the App"));
			}
			using (App app = App.Forms(copy))
			{
				// Answering No on the copy offers feedback instead, which opens AppFeedbackPage.
				Assert.Contains("Label \"Help Us Improve\"", app.Run("tap No"));
				Assert.Contains("== AppFeedbackPage", app.Run("tap Send Feedback"));
			}
		}
	}
}
