using System;
using Xunit;

namespace Renvedor.Tests
{
	// The native jobs that gave a wrong result through a plain slip or the server's data: offline search, the map's info window,
	// the filter, event times, account deletion, reservation history and offer search.
	[Collection("device")]
	public class NativeRulesTests
	{
		// From the launcher through the first-run wizard to home, with a rewards account added there or the step skipped.
		static App Home(string sCard = null, string sPassword = null, bool bOffline = false)
		{
			// Kept so the test process gets its own proxy back after the launch.
			string sProxy = Environment.GetEnvironmentVariable("http_proxy");
			if (bOffline)
			{
				// No network for the app: its web calls go to a proxy that isn't there, while the device still reports Wi-Fi.
				// The test process reads its own proxy first, so that only the app's process gets the dead one.
				_ = System.Net.Http.HttpClient.DefaultProxy;
				Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:9");
			}
			App app;
			// The finally restores it even if the launch throws; the collection runs its tests one
			// at a time, so none sees the dead proxy.
			try { app = App.Native(); }
			finally { Environment.SetEnvironmentVariable("http_proxy", sProxy); }
			app.Run("tap btnStart");
			app.Run("allow");
			app.Run("tap btnWelcomeNext");
			app.Run("tap btnAgree");
			app.Run("tap btnDone");
			// No card means the rewards step is skipped.
			if (sCard == null)
				app.Run("tap btnSkip");
			else
			{
				app.Run("type etLogin " + sCard);
				app.Run("type etPassword " + sPassword);
				app.Run("tap btnAdd");
			}
			return app;
		}

		[Fact]
		public void SearchWithoutTheServiceFallsBackToTheCampgroundsOnTheDevice()
		{
			using App app = Home(bOffline: true);
			app.Run("tap Find a Campground");
			// With the proxy dead, these results can only come from the campgrounds stored on the
			// device.
			string screen = app.Run("type etKeywords Colorado\\n");
			Assert.Contains("TextView #tvCampListName \"Aspen Ridge Renvedor Journey\"", screen);
			Assert.Contains("TextView #tvCampListName \"Pikes Peak Meadows Renvedor Holiday\"", screen);
		}

		[Fact]
		public void OneTapOnAnInfoWindowOpensTheDetailsOnce()
		{
			using App app = Home();
			app.Run("gps 40.38 -105.52");
			app.Run("menu Map");
			app.Run("tap Pikes Peak Meadows Renvedor Holiday");
			// The first tap shows the info window and the second opens the details.
			Assert.Contains("TextView #detailsNameTxtView \"Pikes Peak Meadows Renvedor Holiday\"", app.Run("tap Pikes Peak Meadows Renvedor Holiday"));
			string screen = app.Run("back");
			Assert.Contains("MapView #mapView", screen);
			// Back must return to the map, not to a second copy of the details.
			Assert.DoesNotContain("detailsNameTxtView", screen);
		}

		[Fact]
		public void ClosingTheFilterWithoutApplyKeepsTheAppliedFilter()
		{
			using App app = Home();
			app.Run("tap Find a Campground");
			app.Run("tap btnFilter");
			app.Run("tap Mini Golf");
			app.Run("tap Apply");
			app.Run("tap btnFilter");
			app.Run("tap Pool");
			// Close drops the Pool change; only Apply keeps a choice.
			app.Run("tap Close");
			string screen = app.Run("tap btnFilter");
			// \s+ spans the break between the check state and the caption line.
			Assert.Matches(@"\[checked\]\s+TextView #filterItemCaptionLabel ""Mini Golf""", screen);
			Assert.Matches(@"\[unchecked\]\s+TextView #filterItemCaptionLabel ""Pool""", screen);
		}

		[Fact]
		public void AnEventsEndTimeKeepsItsMinutes()
		{
			using App app = Home();
			app.Run("tap Find a Campground");
			app.Run("type etKeywords Aspen\\n");
			app.Run("tap Aspen Ridge Renvedor Journey");
			Assert.Contains("Every Weekend @ 7:30pm - 8:30pm", app.Run("tap detailsEventBtn"));
		}

		[Fact]
		public void ASecondDeleteInTheSameVisitRemovesThatAccount()
		{
			using App app = Home("7001234", "Campfire1");
			app.Run("tap btn_home_registered_rewards_account");
			app.Run("tap rewards_account_add_account_button");
			app.Run("type rewards_add_cardnumber 7005678");
			app.Run("type rewards_add_password Trailhead2");
			Assert.Contains("#accounts_number \"7005678\"", app.Run("tap rewards_add_accountbtn"));
			// The first delete takes the first account; the new one stays.
			Assert.DoesNotContain("\"7001234\"", app.Run("tap accounts_deletebutton"));
			Assert.Contains("No rewards accounts have been added yet.", app.Run("tap accounts_deletebutton"));
		}

		[Fact]
		public void ACancelledStayIsLabelledInTheHistory()
		{
			using App app = Home("7005678", "Trailhead2");
			app.Run("tap btn_home_registered_rewards_account");
			app.Run("tap 7005678");
			string screen = app.Run("tap btnHistory");
			Assert.Contains("TextView #tvRewardHistoryListItemName \"Redwood Hollow Renvedor\"", screen);
			// The status text is matched exactly, with its leading space and brackets.
			Assert.Contains("TextView #tvRewardHistoryListItemStatus \" (Cancelled)\"", screen);
		}

		[Fact]
		public void ASecondOfferSearchFindsAPlacesMerchantByTheDialogsCategory()
		{
			using App app = Home("7001234", "Campfire1");
			app.Run("gps 40.40 -105.50");
			app.Run("tap btn_home_offers");
			app.Run("tap btnSearch");
			app.Run("type etSearchTerm latte");
			Assert.Contains("TextView #tvName \"Summit Coffee Co.\"", app.Run("tap btnSearch"));
			app.Run("back");
			app.Run("tap btnSearch");
			// No text follows the field name, so the term from the first search must not narrow
			// the second.
			app.Run("type etSearchTerm");
			app.Run("type etSearchLocation Moab");
			// The category is chosen by its position in the spinner, so reordering the spinner
			// changes this search.
			app.Run("pick spOfferTypeSpinner 6");
			Assert.Contains("TextView #tvName \"Red Rock Fuel\"", app.Run("tap btnSearch"));
		}
	}
}
