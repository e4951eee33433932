/*
 * Checks the Forms app's My Stuff, reservations, rewards and account screens for a guest, a
 * signed-in member and a member behind a sign-in code. Guest and SignedIn start a fresh app;
 * SignedIn first runs any extra launch commands it is given, then agrees, continues and signs in
 * with the given credentials. Jane and MfaMember are fixed accounts on top of SignedIn, and
 * MfaMember also enters the code step. The assertions match the screen text that App.Run returns
 * after each command.
 */
using Xunit;

namespace Renvedor.Tests
{
	// The Forms app's My Stuff, reservations, rewards and the account, as a guest, as Jane and as the MFA member.
	[Collection("device")]
	public class FormsMyStuffTests
	{
		static App Guest()
		{
			App app = App.Forms();
			app.Run("tap AgreeButton");
			app.Run("tap Continue");
			app.Run("tap Continue as Guest");
			return app;
		}

		/// <summary>
		/// The extra commands run right after launch, before this helper's own steps, so a test can
		/// set a position and share it first.
		/// </summary>
		static App SignedIn(string email, string password, params string[] wizard)
		{
			App app = App.Forms();
			foreach (string command in wizard)
				app.Run(command);
			app.Run("tap AgreeButton");
			app.Run("tap Continue");
			app.Run("type EmailAddressEntry " + email);
			app.Run("type PasswordEntry " + password);
			app.Run("tap LoginButton");
			return app;
		}

		static App Jane(params string[] wizard) => SignedIn("jane.camper@example.com", "Campfire1!", wizard);

		static App MfaMember()
		{
			// This account stops at a code step after the password, which step1 and Submit
			// complete.
			App app = SignedIn("mfa.user@example.com", "Secure#22");
			app.Run("type step1 4321");
			app.Run("tap Submit");
			return app;
		}

		[Fact]
		public void MyStuffReachesTheReservationsFromTheTabAndFromTheSideMenu()
		{
			using App app = Jane();
			// Reservations are reached from the My Stuff tab first, then again from the side menu,
			// where the second path must not produce an error.
			app.Run("tap My Stuff");
			Assert.Contains("Label \"Aspen Ridge Renvedor Journey\"", app.Run("tap Your upcoming"));
			Assert.Contains("Tab \"My Stuff\" [selected]", app.Run("menu My Stuff"));
			string screen = app.Run("tap Your upcoming");
			Assert.Contains("== ReservationsTabPage", screen);
			Assert.DoesNotContain("-- error", screen);
		}

		[Fact]
		public void RecentlyViewedShowsTheDistance()
		{
			using App app = Jane();
			app.Run("menu My Stuff");
			app.Run("tap Favorite Campgrounds");
			// Opening a favourite records it as recently viewed; the two backs return to My Stuff.
			Assert.Contains("== HomePage", app.Run("tap Moab"));
			app.Run("back");
			app.Run("back");
			string screen = app.Run("tap Recently Viewed");
			Assert.Contains("Label \"Canyon Springs Renvedor Resort\"", screen);
			Assert.Contains("Label \"Moab, Utah •593 miles\"", screen);
		}

		[Fact]
		public void FavouritesComeNearestFirstWithTheirDistances()
		{
			using App app = Jane("gps 40.76 -111.89", "tap AgreeButton", "check Share Location", "allow");
			app.Run("menu My Stuff");
			string screen = app.Run("tap Favorite Campgrounds");
			// From the given position Moab must come before Estes Park; the pattern accepts any
			// mile count and spans line breaks with (.|\n)*.
			Assert.Matches("Label \"Moab, Utah •[0-9]+ miles\"(.|\n)*Label \"Estes Park, Colorado •[0-9]+ miles\"", screen);
		}

		[Fact]
		public void MyReservationsSplitsTheStaysByTab()
		{
			using App app = Jane();
			Assert.Contains("Label \"Aspen Ridge Renvedor Journey\"", app.Run("tap My Reservations"));
			// Upcoming stays are on the first tab and canceled ones on the Canceled tab.
			Assert.Contains("Label \"Canyon Springs Renvedor Resort\"", app.Run("tap Canceled"));
		}

		[Fact]
		public void ReservationDetailsShowTheStayAndItsActions()
		{
			using App app = Jane();
			app.Run("tap My Reservations");
			string screen = app.Run("tap Aspen Ridge");
			Assert.Contains("-- popup ReservationDetailsPopup", screen);
			Assert.Contains("Label \"Reservation # R-88412\"\n  Label \"Site: 14\"", screen);
			Assert.Contains("Label \"Equipment: Travel Trailer, 28 ft.\"", screen);
			// Only the end of the price label is matched.
			Assert.Contains("187.50\"", screen);
			// The phone, email and share rows each hand off to an external link or share carrying
			// the row's value.
			Assert.Contains("-- opened: tel:970-555-0142", app.Run("tap Info: 970-555-0142"));
			Assert.Contains("-- opened: mailto:aspenridge@renvedor.example", app.Run("tap Email: aspenridge@renvedor.example"));
			Assert.Contains("-- opened: share:Aspen Ridge Renvedor Journey", app.Run("tap Share"));
			// Tapping the campground name closes the popup and opens that campground's page.
			screen = app.Run("tap Aspen Ridge Renvedor Journey");
			Assert.Contains("== HomePage", screen);
			Assert.DoesNotContain("-- popup", screen);
		}

		[Fact]
		public void PointHistoryOpensTheReservationsAndACurrentCardHasNoRenew()
		{
			using App app = Jane();
			// A current rewards card shows its number and no Renew button.
			string screen = app.Run("menu Rewards");
			Assert.Contains("Label \"7001234\"", screen);
			Assert.DoesNotContain("Button \"Renew\"", screen);
			// Point History leads to the reservations page with its tab selected, and the Rewards
			// menu still opens afterwards.
			screen = app.Run("tap View Point History");
			Assert.Contains("== ReservationsTabPage", screen);
			Assert.Contains("Tab \"My Reservations\" [selected]", screen);
			Assert.Contains("== RewardsPage", app.Run("menu Rewards"));
		}

		[Fact]
		public void AnExpiredCardRenews()
		{
			using App app = MfaMember();
			app.Run("menu Rewards");
			// This member's card shows Renew, which opens the purchase step with the card number
			// and postal code as query parameters.
			Assert.Contains("-- opened: http://127.0.0.1:5080/value-kard-rewards/purchase-step-2/?vkrNumber=7005678&postalCode=12207", app.Run("tap Renew"));
		}

		[Fact]
		public void TheRewardsSignUpShowsThePrice()
		{
			using App app = Guest();
			// A guest gets the sign-up text with the price instead of a card.
			Assert.Contains("Label \"Join Renvedor Rewards for $33 and start saving.\"", app.Run("menu Rewards"));
		}

		[Fact]
		public void WhatsNewOpensThePartnersSavings()
		{
			using App app = Jane();
			app.Run("menu Rewards");
			Assert.Contains("== RenvedorPartnersPage", app.Run("tap What's New"));
			// Picking the first partner opens its offer titled in the Title label.
			Assert.Contains("Label #Title \"Summit Coffee Co. 10% off every bag\"", app.Run("pick RewardsPartnersCollection 0"));
		}

		[Fact]
		public void RedeemPointsExplainsEarningAndRedeeming()
		{
			using App app = Jane();
			app.Run("menu Rewards");
			Assert.Contains("Label \"How to Earn and Redeem\"", app.Run("tap Redeem Points"));
			// Close dismisses the earn-and-redeem popup.
			Assert.DoesNotContain("-- popup", app.Run("tap Close"));
		}

		[Fact]
		public void TheAccountMenuOpensAgainAfterSigningOut()
		{
			using App app = Jane();
			Assert.Contains("Label \"Welcome, Jane\"", app.Run("menu Account"));
			// After signing out, the Account menu shows the sign-in page instead of the welcome.
			app.Run("tap LogoutButton");
			Assert.Contains("== AccountLoginPage", app.Run("menu Account"));
		}

		[Fact]
		public void TheAvatarChooserMarksTheCurrentAvatar()
		{
			using App app = Jane();
			app.Run("menu Account");
			app.Run("tap Change Profile Picture");
			// Item 21 is chosen and saved; reopening the chooser marks that same index as
			// selected.
			app.Run("pick AvatarImagesCollectionView 21");
			Assert.Contains("CachedImage #UserImage \"Avatar_2002.png\"", app.Run("tap Save"));
			Assert.Contains("[21] CachedImage \"Avatar_2002.png\" [selected]", app.Run("tap Change Profile Picture"));
		}

		[Fact]
		public void SignInFromTheAccountRefusesAWrongPassword()
		{
			using App app = Guest();
			app.Run("menu Account");
			app.Run("type AccountPage_LoginPage_Email_TextField jane.camper@example.com");
			app.Run("type PasswordEntry wrong");
			// A wrong password raises the Login Error dialog; after Okay, only the password is
			// retyped on the same page.
			Assert.Contains("-- dialog \"Login Error\"", app.Run("tap LoginButton"));
			app.Run("tap Okay");
			app.Run("type PasswordEntry Campfire1!");
			app.Run("tap LoginButton");
			Assert.Contains("Label \"Welcome, Jane\"", app.Run("menu Account"));
		}

		[Fact]
		public void MfaShowsCamperServicesAndSignsInWithTheCode()
		{
			using App app = SignedIn("mfa.user@example.com", "Secure#22");
			// The code step shows the Camper Services line, and tapping it dials that number.
			Assert.Contains("Label #CamperServicesNumber \"Need help signing in? Call Camper Services at 1-800-555-0199.\"", app.Screen);
			Assert.Contains("-- opened: tel:1-800-555-0199", app.Run("tap CamperServicesNumber"));
			app.Run("type step1 4321");
			app.Run("tap Submit");
			Assert.Contains("Label \"Welcome, Sam\"", app.Run("menu Account"));
		}

		[Fact]
		public void AccountWebPagesLoadAndCloseByBackOrTheCloseMark()
		{
			using App app = Guest();
			app.Run("menu Account");
			string screen = app.Run("tap Forgot your password?");
			// The forgot-password web view has loaded its page and the loading indicator is gone.
			Assert.Contains("CookieWebView #webView \"http://127.0.0.1:5080/account/forgot-password\"", screen);
			Assert.DoesNotContain("LoadingIndicator", screen);
			// Back asks for confirmation before leaving account management, and Yes returns to the
			// sign-in page.
			Assert.Contains("-- dialog \"Alert\": \"Are you sure you want to exit your account management?\"", app.Run("back"));
			Assert.Contains("== AccountLoginPage", app.Run("tap Yes"));
			// Register opens another web page, which this tap also leaves for the sign-in page.
			app.Run("tap Register");
			Assert.Contains("== AccountLoginPage", app.Run("tap U+F00D"));
		}
	}
}
