/*
 * Runs app jobs that depend on device features or launch options: the search key, a large screen,
 * location turned off, a seeded preferences file, and direct starts of MainActivity with a
 * LoadType. Unlike NativeJobsTests, which copies stored templates, each test here runs the
 * first-run wizard itself in a new app, with any launch options passed through ToRewardsStep.
 * Checks read the screen dump text and, in one case, the SQLite database.
 */
using System;
using System.IO;
using SQLite;
using Xunit;

namespace Renvedor.Tests
{
	// The native jobs that need a part of the phone: search key, dual pane, the map, location services, review prompt, details menu,
	// call, site map, launch types, redemption and the feedback form.
	[Collection("device")]
	public class NativePhoneTests
	{
		// From the launcher through the first-run wizard as a guest, to the step before home.
		static App ToRewardsStep(string dataFolder = null, params string[] options)
		{
			// Options such as --screen large are given at launch, so they hold for every screen of
			// the test.
			App app = App.Native(dataFolder, options);
			app.Run("tap btnStart");
			app.Run("allow");
			app.Run("tap btnWelcomeNext");
			app.Run("tap btnAgree");
			app.Run("tap btnDone");
			return app;
		}

		static App ToHome(string dataFolder = null, params string[] options)
		{
			App app = ToRewardsStep(dataFolder, options);
			// Skipping the rewards step leaves the app on home as a guest.
			app.Run("tap btnSkip");
			return app;
		}

		static App ToAspenRidge()
		{
			App app = ToHome();
			app.Run("tap Find a Campground");
			app.Run("type etKeywords Aspen");
			// Index 0 picks the first autocomplete suggestion for the typed keyword.
			app.Run("pick etKeywords 0");
			return app;
		}

		[Fact]
		public void SearchKeyOpensTheFindList()
		{
			using App app = ToHome();
			Assert.Contains("AutoCompleteTextView #etKeywords", app.Run("search"));
			// The keyword ending in backslash-n yields a result list that includes the matching
			// campground.
			Assert.Contains("\"Canyon Springs Renvedor Resort\"", app.Run("type etKeywords Moab\\n"));
		}

		[Fact]
		public void LargeScreenShowsTheMapAndThenTheDetailsBesideTheList()
		{
			using App app = ToHome(null, "--screen", "large");
			app.Run("gps 40.38 -105.52");
			string map = app.Run("menu Map");
			// Order of IndexOf values in the dump follows the layout: the list comes first, then
			// the secondary frame that holds the map.
			Assert.True(map.IndexOf("\"Aspen Ridge Renvedor Journey\"") < map.IndexOf("FrameLayout #SecondaryFrame"));
			Assert.True(map.IndexOf("FrameLayout #SecondaryFrame") < map.IndexOf("MapView #mapView"));
			// The same marker is picked twice, and the second pick's screen shows the campground's
			// details in the secondary frame beside the list.
			app.Run("pick mapView 0");
			string details = app.Run("pick mapView 0");
			Assert.True(details.IndexOf("TextView #tvCampListName") < details.IndexOf("FrameLayout #SecondaryFrame"));
			Assert.True(details.IndexOf("FrameLayout #SecondaryFrame") < details.IndexOf("TextView #detailsNameTxtView \"Aspen Ridge Renvedor Journey\""));
		}

		[Fact]
		public void TheMapKeepsOneMarkerACampgroundAfterAnotherScreen()
		{
			using App app = ToHome();
			app.Run("gps 40.38 -105.52");
			app.Run("menu Map");
			// Another screen is started over the map and left with back, so the map is shown
			// again.
			app.Run("start MainActivity LoadType=SETTINGS");
			string screen = app.Run("back");
			// Assert.Single over the dump's lines fails if the marker is drawn twice or not at
			// all.
			Assert.Single(screen.Split('\n'), line => line.Contains("Marker \"Aspen Ridge Renvedor Journey\""));
		}

		[Fact]
		public void LocationServicesTurnedOffGetTheAdviceOnce()
		{
			string dataFolder = App.NewDataFolder();
			using (App app = ToRewardsStep(dataFolder))
			{
				// With location turned off before the wizard ends, the skip raises the advice
				// dialog.
				app.Run("gps off");
				Assert.Contains("-- dialog \"GPS/Location Services Disabled\"", app.Run("tap btnSkip"));
				Assert.Contains("-- opened: android.settings.LOCATION_SOURCE_SETTINGS", app.Run("tap Enable"));
			}
			// A restart on the same storage, now past the first run, must not show the dialog
			// again.
			using (App app = App.Native(dataFolder))
			{
				Assert.Contains("Button #btn_home_find_camps_list", app.Screen);
				Assert.DoesNotContain("-- dialog", app.Screen);
			}
			// Started from a shortcut before the first run has stored anything.
			using (App app = App.Native())
			{
				// This app has no stored first run, and a direct start still shows the advice
				// without an error.
				app.Run("gps off");
				string screen = app.Run("start MainActivity");
				Assert.Contains("-- dialog \"GPS/Location Services Disabled\"", screen);
				Assert.DoesNotContain("-- error", screen);
			}
		}

		[Fact]
		public void NotReallySendsTheAnswerToTheFeedbackForm()
		{
			// The review prompt's counters: four uses so far, the first two minutes ago.
			string dataFolder = App.NewDataFolder();
			// The preferences file is written before the first start, so the review prompt appears
			// on home right after the wizard.
			Directory.CreateDirectory(Path.Combine(dataFolder, ".device"));
			File.WriteAllLines(Path.Combine(dataFolder, ".device", "preferences"), new[] { "audit.first=" + DateTime.UtcNow.AddMinutes(-2).Ticks, "audit.uses=4" });
			using App app = ToHome(dataFolder);
			Assert.Contains("-- dialog \"Are you enjoying the RENVEDOR app?\"", app.Screen);
			app.Run("tap Not really");
			app.Run("type E-mail pat@example.com");
			app.Run("type \"How can we improve?\" The search is slow");
			Assert.Contains("-- dialog \"Success!\"", app.Run("tap Send"));
		}

		[Fact]
		public void DetailsMenuSharesTheCampgroundLink()
		{
			using App app = ToAspenRidge();
			// The details screen's menu offers Map and Share.
			Assert.Contains("-- menu: Map | Share", app.Screen);
			Assert.Contains("-- opened: send text/plain: https://campgrounds-directory.example/campgrounds/aspen-ridge", app.Run("menu Share"));
		}

		[Fact]
		public void ShareBeforeACampgroundIsChosenDoesNothing()
		{
			using App app = ToHome(null, "--screen", "large");
			// On a large screen the SEARCH load type opens the list with an empty details pane, so
			// Share has no campground to send.
			app.Run("start MainActivity LoadType=SEARCH");
			string screen = app.Run("menu Share");
			Assert.Contains("TextView \"Select a campground to see its details.\"", screen);
			Assert.DoesNotContain("-- error", screen);
		}

		[Fact]
		public void TappedNumberCallsTheCampground()
		{
			using App app = ToAspenRidge();
			// The call dialog shows the reservations number as a tel link, while the info button
			// dials a different number directly.
			Assert.Contains("TextView #call_dialog_res_call_btn \"800-555-0142\" [links: tel:8005550142]", app.Run("tap detailsCallBtn"));
			Assert.Contains("-- opened: tel:9705550142", app.Run("tap call_diaglog_info_btn"));
		}

		[Fact]
		public void SiteMapShowsTheCampgroundsMapImage()
		{
			using App app = ToAspenRidge();
			Assert.Contains("WebView #w_view_camp \"https://renvedor.com//content/campgrounds/aspen-ridge/sitemap/sitemap.jpg?width=1920&quality=60\"", app.Run("tap detailsSiteMapBtn"));
		}

		[Fact]
		public void StartedWithTheVkrLoadTypeMainShowsTheRewardsList()
		{
			using App app = ToHome();
			// The VKR load type puts the rewards list in the primary frame, and a guest has no
			// accounts in it.
			Assert.Contains("FrameLayout #PrimaryFrame\n    TextView \"No rewards accounts have been added yet.\"", app.Run("start MainActivity LoadType=VKR"));
		}

		[Fact]
		public void StartedWithTheSettingsLoadTypeMainShowsTheSettingsList()
		{
			using App app = ToHome();
			Assert.Contains("FrameLayout #PrimaryFrame\n    TextView \"Settings\"", app.Run("start MainActivity LoadType=SETTINGS"));
		}

		[Fact]
		public void MobileRedemptionShowsTheRedeemScreen()
		{
			using App app = ToHome();
			app.Run("gps 40.40 -105.50");
			app.Run("tap btn_home_offers");
			app.Run("tap btnAddAccount");
			app.Run("type rewards_add_cardnumber 7001234");
			app.Run("type rewards_add_password Campfire1");
			app.Run("tap rewards_add_accountbtn");
			app.Run("tap Dining");
			app.Run("tap Summit Coffee Co.");
			app.Run("tap Buy one latte, get one free");
			app.Run("tap Redeem Now");
			// After an account is added from the offers screen, redeeming a coupon opens the
			// redeem screen.
			string screen = app.Run("tap Redeem");
			Assert.Contains("ImageView #imgRedeemBuilding", screen);
			Assert.Contains("TextView #txtName \"Jane Camper\"", screen);
			Assert.DoesNotContain("-- error", screen);
			using SQLiteConnection c = new SQLiteConnection(Path.Combine(app.DataDirectory, "AppData", "sqlite.db"));
			// The VkrAccount row's stored reservations data contains a Cancelled status.
			Assert.Contains("<Status>Cancelled</Status>", c.ExecuteScalar<string>("select RecentReservationsData from VkrAccount"));
		}

		static App ToFeedback()
		{
			App app = ToHome();
			app.Run("drawer");
			app.Run("tap Feedback");
			return app;
		}

		[Fact]
		public void FeedbackFormPostsToTheFormService()
		{
			using App app = ToFeedback();
			app.Run("type et_feedback_name Pat Camper");
			app.Run("type et_feedback_email_address pat@example.com");
			app.Run("type et_feedback_message The map is great");
			// With a name, a valid address and a message filled in, submitting shows the success
			// dialog.
			Assert.Contains("-- dialog \"Success!\": \"Your feedback has been sent. Thank you!\"", app.Run("tap btn_submit_feedback"));
		}

		[Fact]
		public void FeedbackFormRefusesAnAddressThatIsNoEmail()
		{
			using App app = ToFeedback();
			app.Run("type et_feedback_email_address pat.example.com");
			string screen = app.Run("tap btn_submit_feedback");
			// An address without an @ is refused on the form itself, with an inline error and no
			// dialog.
			Assert.Contains("TextView #tv_feedback_error \"Please be sure you've entered a valid email address.\"", screen);
			Assert.DoesNotContain("-- dialog", screen);
		}
	}
}
