/*
 * Tests drive the Forms build of the app by sending text commands through App.Run and matching
 * lines in the screen dump it returns, or in App.Screen for the screen already shown. ToSignIn and
 * SignIn are shared steps that leave the app on the account page and fill its fields without
 * submitting, so each test chooses what to tap next. Every test disposes its App through using.
 * The skip test starts a second App on the same data folder only after the first is disposed, to
 * check what the first run stored.
 */
using System.IO;
using Xunit;

namespace Renvedor.Tests
{
	// The Forms app from its Android head through the first-run wizard to the home tab container.
	[Collection("device")]
	public class FormsStartTests
	{
		/// <summary>
		/// Callers own the returned App and must dispose it. Passing a data folder lets a later App
		/// start on the storage this run leaves behind.
		/// </summary>
		static App ToSignIn(string dataFolder = null)
		{
			App app = App.Forms(dataFolder);
			app.Run("tap AgreeButton");
			app.Run("tap Continue");
			return app;
		}

		/// <summary>
		/// Only types into both fields and leaves LoginButton for the caller to tap, so the caller
		/// can read the screen that follows.
		/// </summary>
		static void SignIn(App app, string password)
		{
			app.Run("type EmailAddressEntry jane.camper@example.com");
			app.Run("type PasswordEntry " + password);
		}

		[Fact]
		public void SplashInitialisesAndLeadsToTheTerms()
		{
			using App app = App.Forms();
			Assert.Contains("== WizardTOSPage", app.Screen);
			string xml = Path.Combine(app.DataDirectory, "AppData", "Xml");
			// Reaching the terms page is not enough: the splash must also have written campground
			// XML under AppData/Xml in the app's data directory.
			Assert.True(File.Exists(Path.Combine(xml, "CampgroundXml", "10205.xml")));
		}

		[Fact]
		public void AcceptingTheTermsOpensThePreferencesWizard()
		{
			using App app = App.Forms();
			string screen = app.Run("tap AgreeButton");
			Assert.Contains("== WizardPreferencesPage", screen);
			Assert.Contains("Button #WizardPage_Preferences_Agree_Button \"Continue\"", screen);
		}

		[Fact]
		public void ASwitchToggledInTheWizardIsStored()
		{
			using App app = App.Forms();
			app.Run("tap AgreeButton");
			app.Run("check Share Location");
			app.Run("allow");
			Assert.Contains("== WizardAddAccountPage", app.Run("tap Continue"));
			app.Run("tap Continue as Guest");
			app.Run("drawer");
			string screen = app.Run("tap Preferences");
			// The embedded newline ties each switch state to the label on the line above it, so a
			// swapped state fails the assert.
			Assert.Contains("Label \"Share location\"\nSwitch [checked]", screen);
			Assert.Contains("Label \"Use Wi-Fi only\"\nSwitch [unchecked]", screen);
		}

		[Fact]
		public void SignInRefusesAnEmptyFieldAndShowsTheIdentityProvidersError()
		{
			using App app = ToSignIn();
			app.Run("type EmailAddressEntry jane.camper@example.com");
			// Checked while only the email is filled in: an empty password keeps the button
			// disabled.
			Assert.Contains("Button #LoginButton \"Log In\" [disabled]", app.Screen);
			app.Run("type PasswordEntry wrong");
			string screen = app.Run("tap LoginButton");
			Assert.Contains("-- dialog \"Login Error\": \"Sorry, the email address or password you entered is incorrect.\"", screen);
			// The account page is still shown under the error, so a refused sign-in does not move
			// the wizard on.
			Assert.Contains("== WizardAddAccountPage", screen);
		}

		[Fact]
		public void AMemberSignsInToTheHomeTabs()
		{
			using App app = ToSignIn();
			SignIn(app, "Campfire1!");
			string screen = app.Run("tap LoginButton");
			Assert.Contains("== HomePage", screen);
			Assert.Contains("Tab \"My Reservations\"", screen);
		}

		[Fact]
		public void SkippingSignInReachesTheHomeTabsAndASecondStartSkipsTheWizard()
		{
			string dataFolder = App.NewDataFolder();
			// The first App must be disposed before the second starts on the same folder, and that
			// second start opens straight on HomePage.
			using (App app = ToSignIn(dataFolder))
			{
				string screen = app.Run("tap Continue as Guest");
				// The bracketed numbers are tab positions: Home is first and selected, and My
				// Stuff is fourth.
				Assert.Contains("[0] Tab \"Home\" [selected]", screen);
				Assert.Contains("[3] Tab \"My Stuff\"", screen);
			}
			using (App app = App.Forms(dataFolder))
				Assert.Contains("== HomePage", app.Screen);
		}

		[Fact]
		public void TheSideMenuOpensItsPages()
		{
			using App app = ToSignIn();
			app.Run("tap Continue as Guest");
			string menu = app.Run("drawer");
			Assert.Contains("-- flyout MenuPage", menu);
			Assert.Contains("Label \"My Reservations\"", menu);
			string about = app.Run("tap About");
			Assert.Contains("== AboutPage", about);
			Assert.DoesNotContain("-- flyout", about);
		}

		// The menu marks what shows, so the item of a page popped by Back, or of a tab left, opens again.
		[Fact]
		public void TheSideMenuOpensAPageAgainAfterBackAndAfterATabChange()
		{
			using App app = ToSignIn();
			app.Run("tap Continue as Guest");
			// Each item is opened, then left by Back or by the Home tab, then tapped again from
			// the drawer, and this second tap must open the page again.
			app.Run("drawer");
			app.Run("tap Rewards");
			app.Run("back");
			app.Run("drawer");
			Assert.Contains("== RewardsVkrLogin", app.Run("tap Rewards"));
			app.Run("back");
			app.Run("drawer");
			app.Run("tap MenuPage_MyStuff_Item");
			app.Run("tap Home");
			app.Run("drawer");
			Assert.Contains("== MyStuffPage", app.Run("tap MenuPage_MyStuff_Item"));
		}
	}
}
