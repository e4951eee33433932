/*
 * Drives the native app through scripted commands, one test per user job, and checks the text of
 * each returned screen dump, along with posted notifications, toasts and dialogs, and in places
 * the app's SQLite database and analytics file. The first-run wizard runs lazily, at most once per
 * account kind, and its data folder then serves as a template. Each test copies that template into
 * a new folder and starts the app there, so tests share no state through storage. The helpers
 * build on one another: ToRewardsStep reaches the wizard's rewards step, FirstRun finishes it,
 * Home copies the template and restarts, and Details and Offers open screens from home.
 */
using System;
using System.IO;
using SQLite;
using Xunit;

namespace Renvedor.Tests
{
	// The native jobs, each run from the launcher on the device against the server stand-in.
	[Collection("device")]
	public class NativeJobsTests
	{
		/// <summary>
		/// Each template folder is built only on first use, so tests that need only guest storage
		/// never pay for the member's wizard run. Lazy's default mode also makes concurrent callers
		/// wait for that one run rather than start a second.
		/// </summary>
		static readonly Lazy<string> _sGuest = new Lazy<string>(() => FirstRun(false)), _sMember = new Lazy<string>(() => FirstRun(true));

		static App ToRewardsStep(string dataFolder = null)
		{
			// The null default is handed to App.Native unchanged, and the returned app is still
			// running, so the caller owns it and must dispose it.
			App app = App.Native(dataFolder);
			// The five steps must run in this order, each acting on the screen the previous one
			// opened. Stopping after the last one leaves the app on the step that asks for a
			// rewards account, where the caller chooses between adding one and skipping.
			foreach (string command in new[] { "tap btnStart", "allow", "tap btnWelcomeNext", "tap btnAgree", "tap btnDone" })
				app.Run(command);
			return app;
		}

		// A storage taken once through the first-run wizard to home, as a guest or with the rewards account 7001234 added.
		static string FirstRun(bool member)
		{
			// The using below disposes the app when this method returns, so the folder comes back
			// with the wizard's state written and no app still running on it, ready to be a copy
			// source.
			string dataFolder = App.NewDataFolder();
			using App app = ToRewardsStep(dataFolder);
			// Member storage logs in with the password that TheWizardLogsInARewardsAccount also
			// accepts, and guest storage skips the step; either way the wizard ends.
			foreach (string command in member ? new[] { "type etLogin 7001234", "type etPassword Campfire1", "tap btnAdd" } : new[] { "tap btnSkip" })
				app.Run(command);
			return dataFolder;
		}

		// A start from the launcher on a copy of that storage: the home screen of a returning user.
		static App Home(bool member = false, string dataFolder = null)
		{
			// Reading Value here triggers the wizard run the first time a given template is
			// needed.
			string source = (member ? _sMember : _sGuest).Value;
			// A caller-given folder lets a test reopen the same storage later with App.Native. It
			// must not already hold any of the template's files, because File.Copy without
			// overwrite throws on an existing target.
			dataFolder ??= App.NewDataFolder();
			// Every file in every subfolder is copied with its path relative to the template kept,
			// e.g. the template's AppData/sqlite.db lands at AppData/sqlite.db under the new
			// folder.
			foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
			{
				string target = Path.Combine(dataFolder, Path.GetRelativePath(source, file));
				// File.Copy does not create parent folders, so each nested directory is made
				// first; for a directory that already exists, CreateDirectory does nothing.
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(file, target);
			}
			// The app starts only after every file is in place, so it never opens a half-copied
			// storage.
			return App.Native(dataFolder);
		}

		static App Details(string keywords, bool member = false)
		{
			App app = Home(member: member);
			app.Run("tap btn_home_find_camps_list");
			// The escaped backslash leaves the two characters backslash and n at the end of the
			// command text rather than a newline character.
			app.Run("type etKeywords " + keywords + "\\n");
			// Only the first result row is opened, so the keywords must bring the wanted
			// campground to the top, as Aspen and Canyon do in the tests below.
			app.Run("pick android:list 0");
			return app;
		}

		static App Offers(string gps = null)
		{
			App app = Home(member: true);
			// The position is set on home before the offers screen opens, so merchant distances
			// are available on arrival. With no position the offers still open, which
			// AnOfferOpensAndIsRedeemedBeforeTheLocationIsKnown relies on.
			if (gps != null)
				app.Run("gps " + gps);
			app.Run("tap btn_home_offers");
			return app;
		}

		#region Start, home and push

		[Fact]
		public void ATappedPushOpensTheInboxWithIt()
		{
			using App app = Home();
			// Backing out of home ends the app, so the pushes below arrive while it is not
			// running.
			app.Run("back");
			Assert.False(app.IsRunning);
			app.Run("push title=Gate code changed;body=The new gate code is 4821");
			// The second push's output still lists the first notification, so an earlier
			// notification stays posted when another one arrives.
			Assert.Contains("-- notification: Gate code changed | The new gate code is 4821", app.Run("push title=Pool open;body=Swim all day;deep-link=https://renvedor.com/pool"));
			// Tapping a notification by its title opens the inbox on that message alone; the other
			// pushed message must not appear on the same screen.
			string screen = app.Run("tap Gate code changed");
			Assert.Contains("TextView #Notify_Single_List_Title_TextView \"Gate code changed\"", screen);
			Assert.DoesNotContain("TextView #Notify_Single_List_Title_TextView \"Pool open\"", screen);
		}

		[Fact]
		public void TheWizardLogsInARewardsAccount()
		{
			using App app = ToRewardsStep();
			// Both fields empty are refused with a prompt for the card number and the password.
			Assert.Contains("\"Please enter your card number and password.\"", app.Run("tap btnAdd"));
			app.Run("type etLogin 7001234");
			app.Run("type etPassword wrong");
			// A known card number with a wrong password is refused with the password message, and
			// the wizard stays on the same step.
			Assert.Contains("\"The password is incorrect for this Value Kard Rewards number.\"", app.Run("tap btnAdd"));
			app.Run("type etPassword Campfire1");
			string screen = app.Run("tap btnAdd");
			Assert.Contains("Button #btn_home_registered_rewards_account", screen);
			Assert.Contains("-- toast: Account Added", screen);
			// The card number must not reach the analytics log kept in the .device folder of the
			// data directory.
			Assert.DoesNotContain("7001234", File.ReadAllText(Path.Combine(app.DataDirectory, ".device", "analytics")));
		}

		[Fact]
		public void TheSecondStartRegistersTheDeviceForPush()
		{
			string dataFolder = App.NewDataFolder();
			// Reading the guest template, which builds it if needed, shows that the first run
			// alone leaves the push token unsent.
			using (SQLiteConnection c = new SQLiteConnection(Path.Combine(_sGuest.Value, "AppData", "sqlite.db")))
				Assert.Equal(0, c.ExecuteScalar<int>("select PushNotificationIDSent from UserPreference"));
			// Copying into a known folder and disposing at once gives a second start whose
			// database can then be read here.
			using (Home(dataFolder: dataFolder)) { }
			using (SQLiteConnection c = new SQLiteConnection(Path.Combine(dataFolder, "AppData", "sqlite.db")))
			{
				// After the second start, the stored token carries the fcm- prefix and is marked
				// as sent.
				Assert.StartsWith("fcm-", c.ExecuteScalar<string>("select PushNotificationID from UserPreference"));
				Assert.Equal(1, c.ExecuteScalar<int>("select PushNotificationIDSent from UserPreference"));
				// Backdating the registration by eight days, in local-time ticks, makes it older
				// than a week at the next start.
				c.Execute("update UserPreference set PushNotificationRegistered = ?", DateTime.Now.AddDays(-8).Ticks);
			}
			// A week on, the token is fetched again and is to be sent at the next start.
			using (App.Native(dataFolder)) { }
			using (SQLiteConnection c = new SQLiteConnection(Path.Combine(dataFolder, "AppData", "sqlite.db")))
				Assert.Equal(0, c.ExecuteScalar<int>("select PushNotificationIDSent from UserPreference"));
		}

		[Fact]
		public void HomeCountsNewNotificationsAndOpensItsScreens()
		{
			using App app = Home();
			// With nothing received yet, the button label has no count in parentheses.
			Assert.Contains("Button #btn_home_notifications \"Notifications\"", app.Screen);
			app.Run("push title=Fall sale;body=20 percent off;deep-link=https://renvedor.com/deals");
			app.Run("push title=Pool open;body=Swim all day;deep-link=https://renvedor.com/pool");
			Assert.Contains("ListView #android:list", app.Run("tap btn_home_notifications"));
			// Back on home after viewing the list, the label still counts both messages as (2).
			Assert.Contains("Button #btn_home_notifications \"Notifications (2)\"", app.Run("back"));
			// Each other home button is opened and left with back, checking one control that marks
			// its screen. The guest offers screen shows an add-account button because no account
			// exists yet.
			Assert.Contains("AutoCompleteTextView #etKeywords", app.Run("tap btn_home_find_camps_list"));
			app.Run("back");
			Assert.Contains("Button #rewards_account_add_account_button", app.Run("tap btn_home_registered_rewards_account"));
			app.Run("back");
			Assert.Contains("Button #btnAddAccount", app.Run("tap btn_home_offers"));
		}

		[Fact]
		public void APushIsPostedAndStored()
		{
			using App app = Home();
			Assert.Contains("-- notification: Fall sale | 20 percent off", app.Run("push title=Fall sale;body=20 percent off;deep-link=https://renvedor.com/deals"));
			// A push with an empty body is not posted, so its title is absent from the output.
			Assert.DoesNotContain("Blank one", app.Run("push title=Blank one;body=;deep-link=https://renvedor.com/blank"));
			string screen = app.Run("tap Fall sale");
			Assert.Contains("TextView #Notify_Single_List_Title_TextView \"Fall sale\"", screen);
			// It is not stored either: the inbox opened from the other push does not list it.
			Assert.DoesNotContain("Blank one", screen);
			// A push with no deep link is still posted, and it opens in the inbox.
			Assert.Contains("-- notification: Gate code changed | The new gate code is 4821", app.Run("push title=Gate code changed;body=The new gate code is 4821"));
			Assert.Contains("TextView #Notify_Single_List_Title_TextView \"Gate code changed\"", app.Run("tap Gate code changed"));
		}

		#endregion

		#region Campground lists

		[Fact]
		public void NearbyListsCampgroundsByDistanceOnceTheLocationIsKnown()
		{
			using App app = Home();
			app.Run("drawer");
			// Until a position arrives, the nearby list shows a waiting text instead of rows.
			Assert.Contains("TextView #tvEmpty \"Waiting for your location...\"", app.Run("tap Campgrounds Nearby"));
			string screen = app.Run("gps 40.38 -105.52");
			int aspen = screen.IndexOf("\"Aspen Ridge Renvedor Journey\""), pikes = screen.IndexOf("\"Pikes Peak Meadows Renvedor Holiday\"");
			// InRange with a lower bound of 0 checks presence and order together. A missing Aspen
			// gives -1 and fails, Aspen after Pikes Peak fails, and a missing Pikes Peak makes the
			// upper bound -1, which no found index satisfies.
			Assert.InRange(aspen, 0, pikes);
			// Distances are worded in bands, and both the nearest and the farthest wording appear
			// for this one position.
			Assert.Contains("\"Less than a mile away.\"", screen);
			Assert.Contains("\"More than 100 miles away.\"", screen);
			Assert.DoesNotContain("Lakeside Pines", screen);
		}

		[Fact]
		public void RecentlyViewedListsTheLatestFirst()
		{
			using App app = Home();
			app.Run("drawer");
			// Before any visit, the recent list shows its empty text.
			Assert.Contains("\"You have not viewed any campgrounds yet.\"", app.Run("tap Recently Viewed"));
			app.Run("drawer");
			app.Run("tap Campgrounds Nearby");
			app.Run("gps 38.83 -104.82");
			// Pikes Peak is opened twice with Aspen in between, so a list ordered by latest visit
			// must show Pikes Peak first, and only once.
			foreach (string name in new[] { "Pikes Peak Meadows Renvedor Holiday", "Aspen Ridge Renvedor Journey", "Pikes Peak Meadows Renvedor Holiday" })
			{
				app.Run("tap " + name);
				app.Run("back");
			}
			app.Run("drawer");
			string screen = app.Run("tap Recently Viewed");
			int pikes = screen.IndexOf("\"Pikes Peak Meadows Renvedor Holiday\""), aspen = screen.IndexOf("\"Aspen Ridge Renvedor Journey\"");
			Assert.InRange(pikes, 0, aspen);
			// Equal first and last indexes mean the name appears exactly once, so a repeat visit
			// moves the entry rather than adding a second one.
			Assert.Equal(pikes, screen.LastIndexOf("\"Pikes Peak Meadows Renvedor Holiday\""));
		}

		[Fact]
		public void FavoritesFollowTheLongPress()
		{
			using App app = Home();
			app.Run("drawer");
			// A new copy of the guest storage has no favorites.
			Assert.Contains("\"No campgrounds to show.\"", app.Run("tap Favorites"));
			app.Run("drawer");
			app.Run("tap Campgrounds Nearby");
			app.Run("gps 40.38 -105.52");
			Assert.Contains("-- toast: Added to Favorites", app.Run("long Aspen Ridge Renvedor Journey"));
			// A long press toggles: the first press on Canyon Springs adds it, and the second
			// removes it, as the toast reports.
			app.Run("long Canyon Springs Renvedor Resort");
			Assert.Contains("-- toast: Removed from Favorites", app.Run("long Canyon Springs Renvedor Resort"));
			// The favorites button on the nearby screen opens the list, which keeps Aspen and
			// leaves out the toggled-off campground.
			string screen = app.Run("tap btnFavorite");
			Assert.Contains("\"Aspen Ridge Renvedor Journey\"", screen);
			Assert.DoesNotContain("Canyon Springs", screen);
		}

		#endregion

		#region Campground details

		[Fact]
		public void PhotosOpenAnAlbumAndAPicture()
		{
			using App app = Details("Aspen");
			// The album list shows each album's photo count and title.
			string albums = app.Run("tap detailsPhotosBtn");
			Assert.Contains("TextView #tvPhotoCount \"3 Photos\"", albums);
			Assert.Contains("TextView #tvPhotoTitle \"Wildlife\"", albums);
			Assert.Contains("TextView #textview_title \"Our RENVEDOR\"", app.Run("pick android:list 0"));
			// Picking index 1 of the first album opens its second picture, requested at a width of
			// 1920.
			Assert.Contains("aspen-ridge/photos/river-sites.jpg?width=1920", app.Run("pick gridview_pictures 1"));
		}

		[Fact]
		public void ActivitiesAreSplitIntoCampgroundAndLocal()
		{
			using App app = Details("Aspen");
			// The campground list holds only the park's own activities; local ones are kept out.
			string campground = app.Run("tap detailsActivityCampgroundBtn");
			Assert.Contains("TextView #tvTitle \"Fly Fishing\"", campground);
			Assert.DoesNotContain("Trail Ride", campground);
			Assert.Contains("-- dialog \"CampItemDialog\"", app.Run("pick android:list 0"));
			// Two backs are needed, one to close the item dialog and one to leave the list, before
			// the local button can be tapped.
			app.Run("back");
			app.Run("back");
			string local = app.Run("tap detailsActivityLocalBtn");
			Assert.Contains("TextView #tvLocation \"Estes Park, CO\"", local);
			Assert.DoesNotContain("Fly Fishing", local);
		}

		[Fact]
		public void AttractionsOpenInADialog()
		{
			using App app = Details("Aspen");
			Assert.Contains("TextView #campground_article_title \"Rocky Mountain National Park\"", app.Run("tap detailsAttractionsBtn"));
			Assert.Contains("TextView #tvDescription \"Trail Ridge Road climbs to 12,183 feet.\"", app.Run("pick android:list 0"));
		}

		[Fact]
		public void AHotDealReservesWithItsCode()
		{
			using App app = Details("Aspen");
			// The list shows a code placeholder, while the picked deal's details show the actual
			// code.
			Assert.Contains("TextView #tvTime \"Use Code: *V\"", app.Run("tap detailsHotDealsBtn"));
			Assert.Contains("TextView #tvDetail2 \"Use Code: MIDWEEK\"", app.Run("pick android:list 0"));
			// Reserving opens the booking link with its referral campaign query. Screen, read
			// next, still holds that page, whose link ends with the deal's code.
			Assert.Contains("aspen-ridge/reserve/?utm_campaign=renvedor%20app%20referrals", app.Run("tap btnReserve"));
			Assert.Contains("&code=MIDWEEK\"", app.Screen);
		}

		[Fact]
		public void NewsOpensInADialog()
		{
			using App app = Details("Aspen");
			Assert.Contains("\"New riverside sites\"", app.Run("tap detailsNewsBtn"));
			// Index 1 picks the second news item, and its description opens in the dialog.
			Assert.Contains("TextView #tvDescription \"Please buy firewood locally to protect the forest from beetles.\"", app.Run("pick android:list 1"));
		}

		[Fact]
		public void GeneralInformationOpensInADialog()
		{
			using App app = Details("Aspen");
			Assert.Contains("\"Quiet hours\"", app.Run("tap detailsGeneralBtn"));
			// Index 2 picks the third entry of the general information list.
			Assert.Contains("TextView #tvTitle \"Pets\"", app.Run("pick android:list 2"));
		}

		[Fact]
		public void AmenitiesShowTheirChargesAndTheAdditionalOnes()
		{
			using App app = Details("Aspen");
			string screen = app.Run("tap detailsAmenitiesBtn");
			// Amenities show their image text and a ($) mark on charged items, followed by a
			// separate Additional Amenities section of plain-text rows.
			Assert.Contains("TextView #tvImage \"50\"", screen);
			Assert.Contains("TextView #tvText \"Snack Bar ($)\"", screen);
			Assert.Contains("TextView #android:text1 \"Additional Amenities\"", screen);
			Assert.Contains("TextView #campground_amenityitem_textview \"Laundry\"", screen);
		}

		[Fact]
		public void ReviewsAreFilteredBySiteType()
		{
			using App app = Details("Canyon");
			Assert.Contains("\"Windy at night, stake your tent well.\"", app.Run("tap detailsReviewsBtn"));
			// Each site-type filter replaces the list: RV keeps only RV reviews, and a type with
			// no reviews shows the no-reviews text.
			string rv = app.Run("tap btnFilterRV");
			Assert.Contains("\"The hot tub after a day in Arches was heaven.\"", rv);
			Assert.DoesNotContain("Windy at night", rv);
			Assert.Contains("TextView #tvReviewNoReviews \"There are no reviews yet.\"", app.Run("tap btnFilterCabin"));
		}

		[Fact]
		public void TheReservationPageCarriesTheMembersCard()
		{
			using App app = Details("Aspen", member: true);
			// For a member, the reservation link carries the stored card number and the account's
			// postal code as query values.
			string screen = app.Run("tap detailsReserveBtn");
			Assert.Contains("WebView \"https://m.campgrounds-directory.example/campgrounds/aspen-ridge/reserve/?", screen);
			Assert.Contains("&vkrnumber=7001234&postalcode=80302\"", screen);
		}

		#endregion

		#region Rewards and offers

		[Fact]
		public void AnAccountIsAddedOnceWithTheRightPassword()
		{
			using App app = Home(member: true);
			app.Run("tap btn_home_registered_rewards_account");
			app.Run("tap rewards_account_add_account_button");
			// An empty form is refused before anything else.
			Assert.Contains("\"Please enter your card number and password.\"", app.Run("tap rewards_add_accountbtn"));
			app.Run("type rewards_add_cardnumber 7001234");
			app.Run("type rewards_add_password x");
			// A number that is already stored is refused as a duplicate even with a wrong
			// password, so the duplicate check runs before the password is tried.
			Assert.Contains("\"This account has already been added.\"", app.Run("tap rewards_add_accountbtn"));
			app.Run("type rewards_add_cardnumber 7005678");
			Assert.Contains("\"The password is incorrect for this Value Kard Rewards number.\"", app.Run("tap rewards_add_accountbtn"));
			app.Run("type rewards_add_password Trailhead2");
			// A second account with its own password is added and listed, with no error dialog.
			string screen = app.Run("tap rewards_add_accountbtn");
			Assert.Contains("TextView #accounts_number \"7005678\"", screen);
			Assert.DoesNotContain("-- dialog", screen);
			// As in the wizard, the new number must stay out of the analytics log.
			Assert.DoesNotContain("7005678", File.ReadAllText(Path.Combine(app.DataDirectory, ".device", "analytics")));
		}

		[Fact]
		public void AStoredPasswordIsUpdated()
		{
			using App app = Home(member: true);
			app.Run("tap btn_home_registered_rewards_account");
			// A long press on a stored account opens the login screen for that number, which is
			// used to update its password.
			Assert.Contains("TextView #AccountLogin_tvAccount \"7001234\"", app.Run("long 7001234"));
			Assert.Contains("\"Please enter your password.\"", app.Run("tap AccountLogin_btnAdd"));
			app.Run("type AccountLogin_etPassword nope");
			Assert.Contains("\"The password is incorrect for this Value Kard Rewards number.\"", app.Run("tap AccountLogin_btnAdd"));
			app.Run("type AccountLogin_etPassword Campfire1");
			// The right password is accepted without any dialog.
			Assert.DoesNotContain("-- dialog", app.Run("tap AccountLogin_btnAdd"));
		}

		[Fact]
		public void TheSummaryShowsTheMembersPoints()
		{
			using App app = Home(member: true);
			app.Run("tap btn_home_registered_rewards_account");
			string screen = app.Run("tap 7001234");
			Assert.Contains("TextView #txtRewardsAccountNumber \"Account - 7001234\"", screen);
			// Total and available points are shown with thousands separators.
			Assert.Contains("TextView #txtTotalPoints \"2,150\"", screen);
			Assert.Contains("TextView #txtPointsAvailable \"2,450\"", screen);
			// The dump shows the address line breaks as a backslash followed by n.
			Assert.Contains("TextView #txtAddress \"Jane Camper\\n42 Pine Street\\nBoulder, CO 80302\\nUnited States\"", screen);
		}

		[Fact]
		public void TheCardShowsItsFrontAndBack()
		{
			using App app = Home(member: true);
			app.Run("tap btn_home_registered_rewards_account");
			app.Run("tap 7001234");
			string screen = app.Run("tap btnViewCard");
			// The front image carries the card number, left-padded with spaces, and the member's
			// name.
			Assert.Contains("@drawable/front_card_value_kard_rewards \"                      7001234\" \"  Jane Camper\"", screen);
			Assert.Contains("-- toast: Swipe the image to display the back.", screen);
			// Picking page 1 of the pager selects the back of the card, a logo image.
			Assert.Contains("[1] [selected] ImageView #myimage [image: @drawable/front_card_value_kard_rewards_logo]", app.Run("pick gVkrPager 1"));
		}

		[Fact]
		public void OffersWithoutAnAccountAddOne()
		{
			using App app = Home();
			app.Run("tap btn_home_offers");
			// Without an account, the offers screen links out to the rewards program's page.
			Assert.Contains("-- opened: https://rewards.example/value-kard-rewards/", app.Run("tap btnValueKard"));
			app.Run("tap btnAddAccount");
			app.Run("type rewards_add_cardnumber 7999999");
			app.Run("type rewards_add_password x");
			// An unknown number gets the not-found message whatever the password.
			Assert.Contains("\"The Value Kard Rewards number was not found.\"", app.Run("tap rewards_add_accountbtn"));
			app.Run("type rewards_add_cardnumber 7001234");
			app.Run("type rewards_add_password Campfire1");
			// A valid login from here lands directly on the offer categories.
			Assert.Contains("\"All Categories\"", app.Run("tap rewards_add_accountbtn"));
		}

		[Fact]
		public void TheCategoriesAreTheServicesAfterAll()
		{
			using App app = Offers();
			Assert.Contains("Button #btnSearch \"Search Offers\"", app.Screen);
			// All Categories sits at index 0, ahead of the services, with Dining at index 1; the
			// position of Shopping is not checked.
			Assert.Contains("[0] TextView #OfferCategories_List_Title_TextView \"All Categories\"", app.Screen);
			Assert.Contains("[1] TextView #OfferCategories_List_Title_TextView \"Dining\"", app.Screen);
			Assert.Contains("TextView #OfferCategories_List_Title_TextView \"Shopping\"", app.Screen);
		}

		[Fact]
		public void MerchantsAreThoseOfTheCategoryNearby()
		{
			using App app = Offers("40.40 -105.50");
			// Dining lists only dining merchants, each with a rounded distance from the position
			// set through Offers.
			string dining = app.Run("tap Dining");
			Assert.Contains("TextView #tvName \"Summit Coffee Co.\"", dining);
			Assert.Contains("TextView #tvDistance \"About 2 miles away.\"", dining);
			Assert.DoesNotContain("Trailhead Outfitters", dining);
			app.Run("back");
			string all = app.Run("tap All Categories");
			// All Categories lists every merchant, each with its offer count.
			Assert.Contains("TextView #tvOffers \"2 Offers\"", all);
			Assert.Contains("TextView #tvName \"Parkside Gifts\"", all);
		}

		[Fact]
		public void MerchantDistancesFollowTheMetricUnits()
		{
			using App app = Home(member: true);
			app.Run("drawer");
			app.Run("tap Settings");
			// Index 1 of the units spinner is Metric, the label that
			// SettingsAreKeptAndUnitsChangeTheDistances checks.
			app.Run("pick Units_spinner 1");
			app.Run("back");
			// The position is set on home after returning from settings and before the offers
			// open.
			app.Run("gps 40.40 -105.50");
			app.Run("tap btn_home_offers");
			// The same merchant's distance now reads in kilometres.
			Assert.Contains("TextView #tvDistance \"About 3 kms away.\"", app.Run("tap Dining"));
		}

		[Fact]
		public void AMerchantsCouponsAreListed()
		{
			using App app = Offers("40.40 -105.50");
			app.Run("tap All Categories");
			string screen = app.Run("tap Trailhead Outfitters");
			// Each coupon shows its offer text and its type, Mobile or Printable.
			Assert.Contains("TextView #Coupons_List_Offer_TextView \"20% off any tent\"", screen);
			Assert.Contains("TextView #Coupons_List_OfferType_TextView \"Mobile\"", screen);
			Assert.Contains("TextView #Coupons_List_Offer_TextView \"$10 off a $50 purchase\"", screen);
			Assert.Contains("TextView #Coupons_List_OfferType_TextView \"Printable\"", screen);
		}

		[Fact]
		public void AnOffersDetailsShowItsLocations()
		{
			using App app = Offers("40.40 -105.50");
			app.Run("tap All Categories");
			app.Run("tap Trailhead Outfitters");
			string screen = app.Run("tap 20% off any tent");
			// Only the start of the validity line is checked; the text after the separator is left
			// open.
			Assert.Contains("TextView #OfferDetailsFragment_tvValidUntil \"Valid Thru 12/31/2039 | ", screen);
			// The offer is redeemable at two locations, each listed with its own distance.
			Assert.Contains("\"Redeemable at these 2 locations:\"", screen);
			Assert.Contains("TextView #OffersDetailsLocationsListAdapter_tvLocationDistance \"More than 100 miles away.\"", screen);
			// Navigate opens directions from the current position to the location. The start point
			// shows the set 40.40 and -105.50 as 40.4,-105.5, with trailing zeros dropped.
			Assert.Contains("-- opened: http://maps.google.com/maps?saddr=40.4,-105.5&daddr=40.377,-105.523", app.Run("tap OffersDetailsLocationsListAdapter_btnNavigate"));
		}

		[Fact]
		public void AnOfferOpensAndIsRedeemedBeforeTheLocationIsKnown()
		{
			using App app = Offers();
			app.Run("tap All Categories");
			Assert.Contains("TextView #Coupons_List_Offer_TextView \"20% off any tent\"", app.Run("tap Trailhead Outfitters"));
			Assert.Contains("TextView #OfferDetailsFragment_tvValidUntil \"Valid Thru 12/31/2039 | ", app.Run("tap 20% off any tent"));
			// Redemption works without a position: Redeem Now and then Redeem show the member's
			// name on the redeem screen.
			app.Run("tap Redeem Now");
			Assert.Contains("TextView #txtName \"Jane Camper\"", app.Run("tap Redeem"));
		}

		#endregion

		#region Notifications, settings and about

		[Fact]
		public void TheInboxOpensAndDeletesMessages()
		{
			using App app = Home();
			app.Run("push title=Fall sale;body=20 percent off;deep-link=https://renvedor.com/deals");
			app.Run("push title=Pool open;body=Swim all day;deep-link=https://renvedor.com/pool");
			app.Run("tap btn_home_notifications");
			// Tapping a message that has a deep link opens that link.
			Assert.Contains("-- opened: https://renvedor.com/deals", app.Run("tap Fall sale"));
			// The first close removes Pool open and keeps Fall sale, and a second close empties
			// the inbox.
			string screen = app.Run("tap Notify_Single_List_Close_Button");
			Assert.DoesNotContain("\"Pool open\"", screen);
			Assert.Contains("\"Fall sale\"", screen);
			Assert.Contains("\"You have no notifications.\"", app.Run("tap Notify_Single_List_Close_Button"));
		}

		[Fact]
		public void AnUpdateRaisesAlertAndFavoriteNotifications()
		{
			using App app = Home(member: true);
			// The position is set first, so the nearby list opened next already has rows to
			// long-press.
			app.Run("gps 40.38 -105.52");
			app.Run("drawer");
			app.Run("tap Campgrounds Nearby");
			// The long press makes Pikes Peak a favorite, and its events update then shows under
			// Campground Updates.
			app.Run("long Pikes Peak Meadows Renvedor Holiday");
			app.Run("drawer");
			app.Run("tap Settings");
			// A data update from settings raises two notifications, an emergency alert and updates
			// to favorites.
			string screen = app.Run("tap settings_data_update_button");
			Assert.Contains("-- notification: Emergency Alert | There are emergency alerts for your upcoming campgrounds reservations.", screen);
			Assert.Contains("-- notification: Campground Updates | There are updates to your favorite campgrounds.", screen);
			screen = app.Run("tap Campground Updates");
			Assert.Contains("\"Aspen Ridge Renvedor Journey Emergency Alert\"", screen);
			Assert.Contains("\"Pikes Peak Meadows Renvedor Holiday Events Updated\"", screen);
			// The list includes Aspen's emergency alert but not its hot deals update.
			Assert.DoesNotContain("Aspen Ridge Renvedor Journey Hot Deals Updated", screen);
		}

		[Fact]
		public void SettingsAreKeptAndUnitsChangeTheDistances()
		{
			// A known folder lets the second block restart the app on the same storage.
			string dataFolder = App.NewDataFolder();
			using (App app = Home(dataFolder: dataFolder))
			{
				app.Run("drawer");
				app.Run("tap Settings");
				// Check toggles the hot deals box, which the restarted app shows unchecked, and
				// index 1 of the spinner sets Metric.
				app.Run("check settings_hotDeals");
				app.Run("pick Units_spinner 1");
			}
			// The first app is disposed before this start, so the settings shown come from storage
			// alone.
			using (App app = App.Native(dataFolder))
			{
				app.Run("drawer");
				string screen = app.Run("tap Settings");
				Assert.Contains("CheckBox #settings_hotDeals \"Hot deals\" [unchecked]", screen);
				Assert.Contains("Spinner #Units_spinner \"Metric\"", screen);
				app.Run("gps 40.38 -105.52");
				app.Run("drawer");
				// With metric units, the nearest campground's distance reads in kilometres.
				Assert.Contains("\"Less than a km away.\"", app.Run("tap Campgrounds Nearby"));
			}
		}

		[Fact]
		public void AnUpdateBringsTheServersRevision()
		{
			using App app = Home();
			app.Run("drawer");
			// Settings shows the data revision in parentheses. One update raises it, and a second
			// update finds nothing newer.
			Assert.Contains("(1040)\"", app.Run("tap Settings"));
			Assert.Contains("(1042)\"", app.Run("tap settings_data_update_button"));
			Assert.Contains("TextView #tvDataUpdate \"Your campground data is up to date.\"", app.Run("tap settings_data_update_button"));
		}

		[Fact]
		public void AboutShowsTheVersionAndTheLegalLinks()
		{
			using App app = Home();
			app.Run("drawer");
			string screen = app.Run("tap About");
			// The version text is followed by a blank line in the dump, and only its start is
			// checked.
			Assert.Contains("TextView #tvAboutVersion \"Version 1.0\\n\\n", screen);
			Assert.Contains("[links: https://renvedor.com/terms https://renvedor.com/privacy]", screen);
		}

		#endregion
	}
}
