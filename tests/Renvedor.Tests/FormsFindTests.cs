/*
 * Drives the Forms app's search, availability, filter and map screens on a simulated device
 * through text commands, and checks the screen text that each App.Run returns. Each test gets a
 * fresh guest session from ToFind, which goes through the terms, optional location sharing and
 * guest sign-in steps before opening the Find tab, and disposes it through using. The assertions
 * match exact fragments of the screen dump, including the newlines and indentation, so a change to
 * the layout of the dump breaks them. The "device" collection keeps xUnit from running these tests
 * in parallel with the others in that collection.
 */
using System;
using System.Globalization;
using Xunit;

namespace Renvedor.Tests
{
	// The Forms app's find a campground, search availability, filters and saved filters, and the map.
	[Collection("device")]
	public class FormsFindTests
	{
		// A guest (sharing the device's location when one is given) on the Find tab.
		static App ToFind(string location = null)
		{
			App app = App.Forms();
			// The gps command runs first, before the terms are agreed, so the device already has a
			// position when Share Location is checked and allowed below.
			if (location != null)
				app.Run("gps " + location);
			app.Run("tap AgreeButton");
			if (location != null)
			{
				// Checking Share Location raises a permission request that the allow command
				// answers; without a location argument the guest never shares one.
				app.Run("check Share Location");
				app.Run("allow");
			}
			app.Run("tap Continue");
			app.Run("tap Continue as Guest");
			app.Run("tap Find a Renvedor");
			return app;
		}

		[Fact]
		public void FindSuggestsSearchesPlacesAndNamesAndKeepsRecentSearches()
		{
			using App app = ToFind();
			// Typing without the trailing \n (an escaped backslash in the C# source) only brings
			// up suggestions, which here include both a campground name and a place.
			string screen = app.Run("type CustomEntry Colo");
			Assert.Contains("Label \"Aspen Ridge Renvedor Journey\"", screen);
			Assert.Contains("Label \"Colorado Springs, CO\"", screen);
			// Submitting a term that matches nothing gives the empty-result label instead of
			// suggestions.
			Assert.Contains("Label \"No campgrounds found.\"", app.Run("type CustomEntry zzzq\\n"));

			app.Run("type CustomEntry Colorado\\n");
			// Picking the suggested place runs the search without a popup; the result cards carry
			// the place and a distance, and the dump marks them disabled.
			screen = app.Run("tap Colorado Springs, CO");
			Assert.DoesNotContain("-- popup", screen);
			Assert.Contains("Label \"Aspen Ridge Renvedor Journey\" [disabled]\n      Label \"Estes Park, Colorado •113 miles\"", screen);
			// This glyph brings back the Recent Searches list, which now holds the place searched
			// above.
			Assert.Contains("Label \"Recent Searches\"", app.Run("tap glyph:U+F00D"));
			// Tapping the recent entry puts it back in the entry and reruns that search.
			screen = app.Run("tap Colorado Springs, CO");
			Assert.Contains("CustomEntry \"Colorado Springs, CO\"", screen);
			Assert.Contains("Label \"Pikes Peak Meadows Renvedor Holiday\" [disabled]", screen);
			app.Run("tap glyph:U+F00D");
			// Clearing shows a toast and removes the Recent Searches heading from the screen.
			screen = app.Run("tap Clear Recent Searches");
			Assert.Contains("-- toast: Recent searches cleared", screen);
			Assert.DoesNotContain("Recent Searches\"", screen);

			// Submitting a campground's name opens that campground's HomePage directly instead of
			// a result list.
			screen = app.Run("type CustomEntry Aspen\\n");
			Assert.Contains("== HomePage", screen);
			Assert.Contains("#txtCampgroundName \"Aspen Ridge Renvedor Journey\"", screen);
		}

		[Fact]
		public void AnAvailabilitySearchNeedsEquipmentAndShowsTheSitesToReserve()
		{
			using App app = ToFind();
			app.Run("type CustomEntry Colorado Springs\\n");
			app.Run("tap SEARCH AVAILABILITY");
			// Check-in is 30 days ahead and check-out 3 days later, which becomes nights=3 in the
			// reserve path below; the invariant culture keeps MM/dd/yyyy the same on any test
			// machine.
			DateTime checkIn = DateTime.Today.AddDays(30);
			app.Run("tap Check In");
			// The popup's check-in and check-out fields show the year 1 until a date is chosen.
			app.Run("type 0001 " + checkIn.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture));
			app.Run("type 0001 " + checkIn.AddDays(3).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture));
			app.Run("tap OK");
			// One tap on each counter takes the adults to 2 and adds a first child, whose age row
			// then appears.
			app.Run("tap Adults");
			string screen = app.Run("tap Kids");
			Assert.Contains("Label \"Adults\"\nLabel \"2\"", screen);
			Assert.Contains("Label \"Age of Child 1\"", screen);
			// Apply is refused while no equipment type is picked.
			Assert.Contains("-- toast: Please select your equipment type.", app.Run("tap Apply"));

			app.Run("pick Equipment 3");
			// A length of 32.5 is refused with the length message, while the whole number 32 typed
			// next is accepted.
			app.Run("type Entry 32.5");
			Assert.Contains("-- toast: Please enter your equipment length.", app.Run("tap Apply"));
			app.Run("type Entry 32");
			Assert.Contains("== FindRenvedorPage", app.Run("tap Apply"));
			// The search is run again so that the results come back as availability cards.
			screen = app.Run("type CustomEntry Colorado Springs\\n");
			Assert.Contains("SearchAvailabilityCard", screen);
			// With two results the second card (Aspen Ridge) gets its sites too.
			Assert.Contains("Button \"RV Sites\"", screen.Substring(screen.IndexOf("Aspen Ridge Renvedor Journey")));
			// Tap takes the first RV Sites button, which is on the Pikes Peak card, so its reserve
			// path is expected, with the check-in date written yyyy-MM-dd.
			screen = app.Run("tap RV Sites");
			Assert.Contains("== ReservePage", screen);
			Assert.Contains("/campgrounds/pikes-peak-meadows/reserve/?checkin=" + checkIn.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "&nights=3&siteclass=2", screen);
		}

		[Fact]
		public void AFilterIsSavedUnderANameAppliedPickedAndDeleted()
		{
			using App app = ToFind();
			// The menu command with this glyph opens the filter screen, where one tap turns the
			// Fishing switch on.
			app.Run("menu glyph:U+F0B0");
			Assert.Contains("Label \"Fishing\"\n    Switch [checked]", app.Run("tap Fishing"));
			app.Run("tap Save Filter");
			// Saving with an empty name shows the inline error and does not save.
			Assert.Contains("Label #lError \"Please enter a filter name.\"", app.Run("tap btnSaveModal"));
			app.Run("type eFilter Fishing spots");
			string screen = app.Run("tap btnSaveModal");
			Assert.Contains("Label \"Fishing spots\"", screen);

			// Applying the filter and searching again puts the fishing campground ahead of the
			// other one.
			app.Run("tap Apply");
			screen = app.Run("type CustomEntry Colorado Springs\\n");
			Assert.True(screen.IndexOf("Aspen Ridge") < screen.IndexOf("Pikes Peak"), "the campground with fishing comes first");

			app.Run("menu glyph:U+F0B0");
			// Tapping the saved filter toggles it: the first tap clears Fishing and the second
			// sets it again.
			Assert.Contains("Label \"Fishing\"\n    Switch [unchecked]", app.Run("tap Fishing spots"));
			Assert.Contains("Label \"Fishing\"\n    Switch [checked]", app.Run("tap Fishing spots"));
			// Deleting removes the saved name from the screen, and back returns to the Find page.
			screen = app.Run("tap btnDeleteSavedFilter");
			Assert.DoesNotContain("Fishing spots", screen);
			Assert.Contains("== FindRenvedorPage", app.Run("back"));
		}

		[Fact]
		public void TheMapOpensOnACampgroundShowsPinsSwitchesTypeListsAndNavigates()
		{
			using App app = ToFind("40.40 -105.30");
			app.Run("type CustomEntry Colorado Springs\\n");
			// From a search result this glyph opens the map with that campground's pin already
			// selected; pins are labelled by number and street.
			string screen = app.Run("tap glyph:U+F3C5");
			Assert.Contains("== MapPage", screen);
			Assert.Contains("Pin \"10641 - 510 Garden Drive\" [selected]", screen);
			app.Run("back");

			// Opened from the drawer, the map shows the pins of other campgrounds as well.
			app.Run("drawer");
			screen = app.Run("tap Map");
			Assert.Contains("Pin \"10205 - 1200 Fall River Road\"", screen);
			// The map's own search field is addressed by its placeholder text.
			Assert.Contains("Pin \"10641 - 510 Garden Drive\"", app.Run("type \"City, state or campground\" Colorado Springs\\n"));
			// The first Button opens the map-type choice, from which Satellite switches the
			// CustomMap's mode.
			app.Run("tap Button");
			Assert.Contains("CustomMap [satellite]", app.Run("tap Satellite"));
			Assert.Contains("CampgroundListing", app.Run("tap List"));
			// In the list view this glyph hands off to an external navigation link.
			Assert.Contains("-- opened: google.navigation:q=", app.Run("tap glyph:U+F3C5"));
		}
	}
}
