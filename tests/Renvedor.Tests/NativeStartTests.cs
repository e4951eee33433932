/*
 * These tests drive the native app with text commands through App.Run, which returns the resulting
 * screen as text. Assertions look in that text for markers such as "== ScreenName" headers and
 * "Button #id" widgets. Each test starts its own App and disposes it with using. Tests about what
 * persists create a folder with App.NewDataFolder and start a second App on it to see what
 * survived. The "device" collection keeps xUnit from running these tests in parallel with others
 * in that collection.
 */
using System.IO;
using Xunit;

namespace Renvedor.Tests
{
	// The native app from its launcher through the first-run wizard to the main shell.
	[Collection("device")]
	public class NativeStartTests
	{
		/// <summary>
		/// Replays the launcher tap, permission grant, welcome and terms agreement, so a test
		/// starts on the preferences step. A null dataFolder goes straight to App.Native, and the
		/// caller must dispose the returned App.
		/// </summary>
		static App ToPreferences(string dataFolder = null)
		{
			App app = App.Native(dataFolder);
			app.Run("tap btnStart");
			app.Run("allow");
			app.Run("tap btnWelcomeNext");
			app.Run("tap btnAgree");
			return app;
		}

		[Fact]
		public void RefusedPermissionsEndTheApp()
		{
			using App app = App.Native();
			Assert.Contains("Button #btnStart", app.Screen);
			// Tapping start returns a screen with a "-- permission:" prompt, which allow or deny
			// then answers.
			Assert.Contains("-- permission:", app.Run("tap btnStart"));
			app.Run("deny");
			Assert.False(app.IsRunning);
		}

		[Fact]
		public void GrantedPermissionsLeadThroughTheSplashToTheWelcome()
		{
			using App app = App.Native();
			app.Run("tap btnStart");
			string screen = app.Run("allow");
			Assert.Contains("== WizardWelcome", screen);
			Assert.Contains("Button #btnWelcomeNext", screen);
		}

		[Fact]
		public void FirstRunExtractsTheBundledContent()
		{
			using App app = App.Native();
			app.Run("tap btnStart");
			app.Run("allow");
			// Bundled content is unpacked under AppData/Xml in the data directory once permissions
			// are granted, before the welcome step.
			string xml = Path.Combine(app.DataDirectory, "AppData", "Xml");
			Assert.True(File.Exists(Path.Combine(xml, "Campgrounds.xml")));
			Assert.Equal(5, Directory.GetFiles(Path.Combine(xml, "CampgroundXml"), "*.xml").Length);
			Assert.Equal("1040", File.ReadAllText(Path.Combine(xml, "revision.txt")).Trim());
		}

		[Fact]
		public void WelcomeLeadsToTheTerms()
		{
			using App app = App.Native();
			app.Run("tap btnStart");
			app.Run("allow");
			string screen = app.Run("tap btnWelcomeNext");
			Assert.Contains("== WizardTOS", screen);
			Assert.Contains("Button #btnAgree", screen);
		}

		[Fact]
		public void DisagreeingWithTheTermsEndsTheAppAndTheWizardComesBack()
		{
			// Both runs share this folder, so refusing the terms must leave nothing that marks
			// setup as finished.
			string dataFolder = App.NewDataFolder();
			using (App app = App.Native(dataFolder))
			{
				app.Run("tap btnStart");
				app.Run("allow");
				app.Run("tap btnWelcomeNext");
				app.Run("tap btnDisagree");
				Assert.False(app.IsRunning);
			}
			using (App app = App.Native(dataFolder))
				Assert.Contains("== WizardWelcome", app.Screen);
		}

		[Fact]
		public void InitialPreferencesAreStored()
		{
			using App app = ToPreferences();
			app.Run("check chkUseWiFi");
			app.Run("check chkPushNotifications");
			Assert.Contains("== WizardVKR", app.Run("tap btnDone"));
			app.Run("tap btnSkip");
			// Settings is reached only through the drawer on the main shell, after the rewards
			// step is skipped.
			app.Run("drawer");
			string screen = app.Run("tap Settings");
			Assert.Contains("CheckBox #settings_wifi_checkbox \"Download data over Wi-Fi only\" [checked]", screen);
			Assert.Contains("CheckBox #settings_pushnotification_checkbox \"Push notifications\" [unchecked]", screen);
		}

		[Fact]
		public void SkippingTheRewardsStepReachesHomeAndASecondStartGoesStraightThere()
		{
			string dataFolder = App.NewDataFolder();
			using (App app = ToPreferences(dataFolder))
			{
				app.Run("tap btnDone");
				string screen = app.Run("tap btnSkip");
				Assert.Contains("== MainActivity", screen);
				Assert.Contains("Button #btn_home_find_camps_list", screen);
				Assert.Contains("Button #btn_home_offers", screen);
			}
			// On a folder whose setup is complete, a new start skips the launcher and wizard and
			// opens MainActivity directly.
			using (App app = App.Native(dataFolder))
			{
				string screen = app.Screen;
				Assert.Contains("== MainActivity", screen);
				Assert.Contains("Button #btn_home_find_camps_list", screen);
			}
		}

		[Fact]
		public void DrawerItemsOpenTheirScreens()
		{
			using App app = ToPreferences();
			app.Run("tap btnDone");
			app.Run("tap btnSkip");
			string menu = app.Run("drawer");
			Assert.Contains("\"Campgrounds Nearby\"", menu);
			Assert.Contains("\"Notifications\"", menu);
			string about = app.Run("tap About");
			Assert.Contains("TextView #tvAboutVersion", about);
			// Tapping a drawer item closes the drawer, so its list is gone from the returned
			// screen.
			Assert.DoesNotContain("ListView #left_drawer", about);
			// The drawer has to be reopened before each item can be tapped.
			app.Run("drawer");
			Assert.Contains("MapView #mapView", app.Run("tap Campground Map"));
			app.Run("drawer");
			Assert.Contains("Button #btn_home_offers", app.Run("tap Home"));
		}
	}
}
