/*
 * Checks the Forms app's settings screens, reached through the side menu. It covers the
 * notification inbox and subscriptions, location and distance preferences, content update,
 * feedback, About, the loading overlay, analytics and the notification permission. Start agrees to
 * the terms, continues without sharing a location and then runs the sign-in commands it is given;
 * AsGuest and AsMember are its two uses. Pushes are simulated with a push command of
 * semicolon-separated key=value pairs. Results are read from the screen text App.Run returns and,
 * for analytics, from a file in the app's data directory.
 */
using System.IO;
using Xunit;

namespace Renvedor.Tests
{
	// The Forms app's notifications, settings, preferences, content update, feedback, about, the loading overlay,
	// analytics and the head's notification permission, reached through the side menu.
	[Collection("device")]
	public class FormsSettingsTests
	{
		// From the first start through the terms and the preferences wizard, then the sign-in step's commands.
		static App Start(params string[] signIn)
		{
			App app = App.Forms();
			app.Run("tap AgreeButton");
			app.Run("tap Continue");
			foreach (string command in signIn)
				app.Run(command);
			return app;
		}

		static App AsGuest() => Start("tap Continue as Guest");

		static App AsMember() => Start("type EmailAddressEntry jane.camper@example.com", "type PasswordEntry Campfire1!", "tap LoginButton");

		[Fact]
		public void TheInboxOpensANotificationItsLinkAndCampgroundAndDeletesIt()
		{
			using App app = AsGuest();
			// The push carries a title, a body, a campground id and a deep link, and it lands on
			// the inbox.
			Assert.Contains("Label \"Fall deals\"", app.Run("push title=Fall deals;body=New hot deal posted.;campground-id=10641;deep-link=https://renvedor.example/deals"));
			app.Run("pick NotificationsListView 0");
			Assert.Contains("-- opened: https://renvedor.example/deals", app.Run("tap Learn More"));
			// View Campground opens the campground whose id the push carried.
			Assert.Contains("Pikes Peak Meadows Renvedor Holiday", app.Run("tap View Campground"));
			app.Run("back");
			app.Run("back");
			// Back twice returns to the inbox, where deleting shows a toast and removes the entry.
			string screen = app.Run("tap btnDeleteNotification");
			Assert.Contains("-- toast: Notification deleted", screen);
			Assert.DoesNotContain("Fall deals", screen);
		}

		[Fact]
		public void NotificationSettingsListTheServersSubscriptionAndStoreAnUnsubscribeThere()
		{
			using App app = AsGuest();
			app.Run("push title=Pool opens;body=The pool opens Saturday.;campground-id=10427");
			app.Run("pick NotificationsListView 0");
			app.Run("tap View Campground");
			// Subscribing from the pushed campground's page makes it appear in the notification
			// settings.
			app.Run("tap FrameSubscribe");
			app.Run("tap Subscribe");
			app.Run("back");
			app.Run("back");
			Assert.Contains("Label \"Canyon Springs Renvedor Resort\"", app.Run("menu tbiNotificationSettings"));
			app.Run("tap DeleteCampgroundSubscriptionButton");
			// Unsubscribing confirms with a toast naming the campground, and the settings then say
			// there are no subscriptions.
			Assert.Contains("-- toast: You will no longer receive notifications from Canyon Springs Renvedor Resort", app.Run("tap Unsubscribe"));
			app.Run("back");
			Assert.Contains("You are not subscribed to any campgrounds.", app.Run("menu tbiNotificationSettings"));
		}

		[Fact]
		public void ShareLocationRefusedInTheWizardIsAskedForAgainFromThePreferences()
		{
			using App app = App.Forms();
			app.Run("tap AgreeButton");
			app.Run("check Share Location");
			// Location is refused in the wizard, so the Preferences switch asks again, this time
			// for both coarse and fine location.
			app.Run("deny");
			app.Run("tap Continue");
			app.Run("tap Continue as Guest");
			app.Run("menu Preferences");
			Assert.Contains("-- permission: ACCESS_COARSE_LOCATION, ACCESS_FINE_LOCATION", app.Run("check Share location"));
		}

		[Fact]
		public void TheDistanceRowSwitchesToTheKilometersTheListsShow()
		{
			using App app = AsGuest();
			// Distances start in miles; once the switch is on, the map's list gives them in
			// kilometers.
			Assert.Contains("Label \"Distance in kilometers\"\nSwitch [unchecked]", app.Run("menu Preferences"));
			app.Run("check Distance in kilometers");
			app.Run("menu Map");
			Assert.Contains("593 kilometers", app.Run("tap List"));
		}

		[Fact]
		public void AnUpdateGivesAMemberTheAlertAndTheFavouritesHotDeal()
		{
			using App app = AsMember();
			app.Run("menu Notifications");
			app.Run("menu tbiNotificationSettings");
			// Both alert types are turned on before Update, so the update leaves a hot deal entry
			// and an emergency entry for the member's favourite campground.
			app.Run("check Emergency Alerts");
			app.Run("check Hot Deals");
			app.Run("menu Preferences");
			Assert.Contains("-- notification: Campground Updates | There are updates to your favorite campgrounds.", app.Run("tap Update"));
			string inbox = app.Run("menu Notifications");
			Assert.Contains("Label \"Aspen Ridge Renvedor Journey Hot Deals Updated\"", inbox);
			Assert.Contains("Label \"Aspen Ridge Renvedor Journey Emergency Alert\"", inbox);
		}

		[Fact]
		public void FeedbackWithoutAMessageIsRefusedAndWithOneReachesTheForm()
		{
			using App app = AsGuest();
			app.Run("menu App Feedback");
			app.Run("type FeedbackEmail jane.camper@example.com");
			// Without a message the form shows the validation label and no thanks.
			string refused = app.Run("tap Submit");
			Assert.Contains("Label #MessageValidationMessage \"Please enter a message.\"", refused);
			Assert.DoesNotContain("Thank you", refused);
			app.Run("type FeedbackMessage The map is great, the filter is slow.");
			Assert.Contains("Label #SuccessMessage \"Thank you for your feedback!\"", app.Run("tap Submit"));
		}

		[Fact]
		public void AboutShowsTheContentRevisionTermsPrivacyAndDeviceInfo()
		{
			using App app = AsGuest();
			// About shows the content revision, and its rows open the terms, the privacy text and
			// the device info page.
			Assert.Contains("Rev. 1040", app.Run("menu About"));
			Assert.Contains("By using the Renvedor app you agree", app.Run("tap Terms of Use"));
			Assert.Contains("Renvedor respects your privacy", app.Run("tap Privacy"));
			string info = app.Run("tap Device Info");
			Assert.Contains("== DeviceInfoPage", info);
			Assert.Contains("Label \"Renvedor Text Device\"", info);
		}

		[Fact]
		public void APushOpensTheInboxAndOneWithoutABodyIsNotStored()
		{
			using App app = AsGuest();
			// A push with only a title still opens the inbox but is not stored there.
			Assert.Contains("You have no notifications.", app.Run("push title=Only a title"));
			app.Run("menu About");
			// Sent while About is open, a full push switches to the inbox, which shows its title.
			string inbox = app.Run("push title=Ranger talk;body=Meet at the amphitheater.;campground-id=10318");
			Assert.Contains("== NotificationPage", inbox);
			Assert.Contains("Label \"Ranger talk\"", inbox);
		}

		[Fact]
		public void TheLoadingPageIsGoneAfterSignInAndAFeedbackSend()
		{
			using App app = AsMember();
			// After sign-in the home is shown with no dialog left over, and the same holds after
			// the feedback is sent.
			Assert.Contains("== HomePage", app.Screen);
			Assert.DoesNotContain("-- dialog", app.Screen);
			app.Run("menu App Feedback");
			app.Run("type FeedbackEmail jane.camper@example.com");
			app.Run("type FeedbackMessage Loading overlay check.");
			string screen = app.Run("tap Submit");
			Assert.Contains("Thank you for your feedback!", screen);
			Assert.DoesNotContain("-- dialog", screen);
			Assert.DoesNotContain("-- error", screen);
		}

		[Fact]
		public void OpenedPagesReachTheAnalyticsTracker()
		{
			using App app = AsGuest();
			app.Run("menu Notifications");
			// The analytics file holds one hit per line: one exact event for skipping the sign-in
			// step, and a page load for the inbox that ends with a device id.
			string[] hits = File.ReadAllLines(Path.Combine(app.DataDirectory, ".device", "analytics"));
			Assert.Contains(hits, h => h == "event app / account_login_wizard_skipped");
			Assert.Contains(hits, h => h.StartsWith("event app / page_loaded / page=default_NotificationPage&device_id="));
		}

		[Fact]
		public void ThePushSwitchAsksForTheNotificationPermissionAndARefusalTurnsItOff()
		{
			using App app = AsGuest();
			app.Run("menu Preferences");
			// Turning push on raises the notification permission request; a refusal raises the
			// Enable Notifications dialog and turns the switch back off.
			Assert.Contains("-- permission: POST_NOTIFICATIONS (allow / deny)", app.Run("check Push notifications"));
			string screen = app.Run("deny");
			Assert.Contains("-- dialog \"Enable Notifications\"", screen);
			Assert.Contains("Label \"Push notifications\"\nSwitch [unchecked]", screen);
		}
	}
}
