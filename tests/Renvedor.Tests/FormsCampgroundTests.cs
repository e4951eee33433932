/*
 * Each test starts the Forms app in its own device process with a fresh data folder, walks it to
 * one campground's home with OpenCampground, then sends device commands and asserts on the screen
 * text each command returns. Targets are matched by x:Name or AutomationId first, then by exact,
 * case-insensitive and contained visible text, searching popups, then an open flyout, then the
 * page. The "device" collection starts the local server that the asserted URLs point at once, and
 * every test shares it.
 */
using System.IO;
using Xunit;

namespace Renvedor.Tests
{
	// The Forms app's campground home and its sections, each reached from the side menu's map list.
	[Collection("device")]
	public class FormsCampgroundTests
	{
		// Aspen Ridge (Estes Park) holds every section of the seed; Canyon Springs (Moab) has the alert; Lakeside Pines (Lake George) is a Holiday.
		static App OpenCampground(string city, bool member = false)
		{
			// A new data folder is made for each call, so no test sees another's sign-in or
			// downloads.
			App app = App.Forms();
			// Each Run blocks until the device prints its prompt again, so the next command acts
			// on the screen this one left.
			app.Run("tap AgreeButton");
			app.Run("tap Continue");
			if (member)
			{
				// Typing puts the text straight into the entry found by its x:Name; a password
				// entry then shows one bullet per character.
				app.Run("type EmailAddressEntry jane.camper@example.com");
				app.Run("type PasswordEntry Campfire1!");
				app.Run("tap LoginButton");
			}
			else
				app.Run("tap Continue as Guest");
			// drawer toggles the flyout open, which makes its items the layer searched before the
			// page, so Map is taken from the side menu.
			app.Run("drawer");
			app.Run("tap Map");
			app.Run("tap List");
			// The city only has to occur in a row's text, since a contained, case-insensitive
			// match is also tried, and a tap inside a list row picks that row.
			Assert.Contains("== HomePage", app.Run("tap " + city));
			return app;
		}

		[Fact]
		public void TheHomeShowsItsSectionsBadgeAndMenu()
		{
			using App app = OpenCampground("Lake George");
			string screen = app.Screen;
			Assert.Contains("#imgSegmentDescription \"renvedor_logo_tagline_holiday\"", screen);
			// The three section buttons must be consecutive rows [0] to [2] of one list, in this
			// order.
			Assert.Contains("[0] Button \"HOT DEALS\"\n    [1] Button \"AMENITIES\"\n    [2] Button \"RECREATION\"", screen);
			Assert.Contains("Label \"Mini Golf ($)\"", screen);
			Assert.Contains("Label \"Kayak Rentals\"", screen);
			Assert.Contains("Label \"Early Bird Lake Weekend\"", screen);
			Assert.Contains("Label \"Kids loved the beach and the pool.\"", screen);
		}

		[Fact]
		public void SubscribingStoresThePreferenceOnTheServer()
		{
			using App app = OpenCampground("Estes Park");
			// FrameSubscribe is found by x:Name, and the question it raises is listed after the
			// page as a dialog line with its title and message.
			Assert.Contains("-- dialog \"Campground Notifications\": \"Receive notifications from Aspen Ridge Renvedor Journey?\"", app.Run("tap FrameSubscribe"));
			// Dialog buttons are checked before any page element, case-insensitively, so Subscribe
			// answers the dialog.
			Assert.Contains("-- toast: You will receive notifications from Aspen Ridge Renvedor Journey", app.Run("tap Subscribe"));
			// The second question asks to stop, which shows that the subscription took effect.
			Assert.Contains("\"Stop receiving notifications from this campground?\"", app.Run("tap FrameSubscribe"));
		}

		[Fact]
		public void TheSiteMapOpensInThePhotoBrowser()
		{
			using App app = OpenCampground("Estes Park");
			// Exact text is tried before a case-insensitive match, so MAP goes to the element
			// whose text is written in capitals.
			string screen = app.Run("tap MAP");
			Assert.Contains("-- popup PopupPage \"Photos\"", screen);
			Assert.Contains("[0] Label \"Aspen Ridge Renvedor Journey Site Map\"", screen);
			// Only the photo's path and the width parameter's name are checked, so the width value
			// may change.
			Assert.Contains("/aspen-ridge/sitemap/sitemap.jpg?width=", screen);
			// Share downloads the photo from the server and hands the file to the share sheet.
			Assert.Contains("-- opened: share:file://" + Path.Combine(app.DataDirectory, "sitemap.jpg"), app.Run("tap Share"));
		}

		[Fact]
		public void AMembersBookingCarriesTheCardAndBackAsksFirst()
		{
			using App app = OpenCampground("Estes Park", member: true);
			string screen = app.Run("tap Reservations");
			// The booking page opens through the server's login redirect, and its return address
			// is URL-encoded.
			Assert.Contains("CookieWebView #webView \"http://127.0.0.1:5080/account/externallogin?provider=sso&ReturnUrl=", screen);
			// This is why the slashes and query signs appear as %2f, %3f, %3d and %26.
			Assert.Contains("aspen-ridge%2freserve%2f%3fmode%3dandroid%26vkr%3d7001234%26vkrpostalcode%3d80302", screen);
			// With no dialog or popup open, back reaches the page, which asks first instead of
			// closing.
			Assert.Contains("-- dialog \"Alert\": \"Are you sure you want to exit the reservation process?\"", app.Run("back"));
			// No answers the dialog, because dialog buttons are matched before page elements, and
			// the reservation page stays.
			Assert.Contains("== ReservePage", app.Run("tap No"));
		}

		[Fact]
		public void CallOpensTheDialer()
		{
			using App app = OpenCampground("Estes Park");
			// The screen shows icon-font characters as their code points, so U+F095 is the text
			// that finds this one.
			Assert.Contains("#txtReservationPhone \"800-555-0142\"", app.Run("tap U+F095"));
			Assert.Contains("-- opened: tel:970-555-0142", app.Run("tap 970-555-0142"));
		}

		[Fact]
		public void EmailOpensTheMailApp()
		{
			using App app = OpenCampground("Estes Park");
			Assert.Contains("-- popup EmailPopup", app.Run("tap Email"));
			Assert.Contains("-- opened: mailto:aspenridge@renvedor.example", app.Run("tap aspenridge@renvedor.example"));
		}

		[Fact]
		public void DirectionsShowTheWayAndNavigate()
		{
			using App app = OpenCampground("Estes Park");
			// Navigate is tapped twice: the first tap shows the driving directions, and the second
			// opens navigation to the coordinates.
			Assert.Contains("#lDrivingDirections \"From US 34 in Estes Park take Fall River Road west", app.Run("tap Navigate"));
			Assert.Contains("-- opened: google.navigation:q=40.3772,-105.5217", app.Run("tap Navigate"));
		}

		[Fact]
		public void TheAlertShowsItsText()
		{
			using App app = OpenCampground("Moab");
			Assert.Contains("#displayTextLabel \"Flash flood watch: the wash road to sites 60-72 may close without notice.\"", app.Run("tap Alert"));
		}

		[Fact]
		public void TheSpecialConditionOpens()
		{
			using App app = OpenCampground("Estes Park");
			string screen = app.Run("tap Safety UPDATE");
			Assert.Contains("== SpecialConditionPage", screen);
			Assert.Contains("\"Store food in your vehicle or the lockers at each site.\"", screen);
		}

		[Fact]
		public void AHotDealsBookingCarriesItsCode()
		{
			using App app = OpenCampground("Estes Park");
			Assert.Contains("Label \"Rewards Member Breakfast\"", app.Run("tap HOT DEALS"));
			Assert.Contains("CookieWebView #webView \"http://127.0.0.1:5080/campgrounds/aspen-ridge/reserve/?mode=android&code=MIDWEEK", app.Run("tap glyph:U+F073"));
		}

		[Fact]
		public void AmenitiesListTheCommonAndAdditionalOnes()
		{
			using App app = OpenCampground("Estes Park");
			string screen = app.Run("tap AMENITIES");
			Assert.Contains("Label \"KampK9®\"", screen);
			// Each additional amenity shows as an image, named by its source, followed by its
			// label, one level below the layout.
			Assert.Contains("#slAdditionalAmenities\n  CachedImage \"red_bullet\"\n  Label \"Dump Station\"", screen);
		}

		[Fact]
		public void ALocalActivityShowsItsAddressAndPhone()
		{
			using App app = OpenCampground("Estes Park");
			Assert.Contains("Label \"Fly Fishing\"", app.Run("tap RECREATION"));
			app.Run("tap Local Area");
			string screen = app.Run("tap Trail Ride");
			// The address lines are children of the slAddress layout and are drawn one level
			// deeper than it.
			Assert.Contains("StackLayout #slAddress\n    Label \"400 Stable Lane\"", screen);
			Assert.Contains("-- opened: tel:970-555-0170", app.Run("tap 970-555-0170"));
		}

		[Fact]
		public void EventsShowTheirTimesWithMinutes()
		{
			using App app = OpenCampground("Estes Park");
			// Times with minutes keep them, as in 7:30pm, while whole hours drop them, as 10am
			// below shows.
			Assert.Contains("Label \"May 1, 2024, Every Weekend @ 7:30pm - 8:30pm\"", app.Run("tap EVENTS"));
			app.Run("tap Local Area");
			Assert.Contains("Label \"Sep 29 - 30, 2035, 10am - 5pm\"", app.Run("tap Elk Fest"));
		}

		[Fact]
		public void TheLocalAreaOpensAnAttraction()
		{
			using App app = OpenCampground("Estes Park");
			app.Run("tap LOCAL EVENTS");
			string screen = app.Run("tap Rocky Mountain National Park");
			Assert.Contains("== AttractionDetailPage", screen);
			Assert.Contains("Label \"1000 US Hwy 36\"", screen);
		}

		[Fact]
		public void EachAlbumShowsItsPhotosAndAPhotoOpensTheBrowser()
		{
			using App app = OpenCampground("Estes Park");
			app.Run("tap PHOTOS");
			string album = app.Run("tap Wildlife");
			Assert.Contains("[0] CachedImage \"http://127.0.0.1:5080/content/campgrounds/aspen-ridge/photos/elk.jpg", album);
			// No second image means the Wildlife album holds exactly one photo.
			Assert.DoesNotContain("[1] CachedImage", album);
			app.Run("back");
			// The All Photos list shows the same photo at index 3.
			Assert.Contains("[3] CachedImage \"http://127.0.0.1:5080/content/campgrounds/aspen-ridge/photos/elk.jpg", app.Run("tap All Photos"));
			// pick finds cvPhotos by x:Name and picks row 3. The selected mark goes on the first
			// line drawn for that row, here its caption label.
			Assert.Contains("[3] Label \"Elk in the meadow\" [selected]", app.Run("pick cvPhotos 3"));
			// Share saves the photo under this app's own data folder before handing the file on.
			Assert.Contains("-- opened: share:file://" + Path.Combine(app.DataDirectory, "elk.jpg"), app.Run("tap Share"));
		}

		[Fact]
		public void AVenueShowsItsMenu()
		{
			using App app = OpenCampground("Estes Park");
			app.Run("tap FOOD");
			string screen = app.Run("tap River Grill");
			Assert.Contains("== FoodServiceDetailPage \"River Grill\"", screen);
			Assert.Contains("Label \"Summer menu\"\nHtmlLabel \"Served on the deck.\"", screen);
			Assert.Contains("Label \"Trout tacos\"\nHtmlLabel \"Two tacos with slaw - ", screen);
			Assert.Contains("Label \"Ice cream\"", screen);
		}

		[Fact]
		public void GeneralInformationShowsTheItemsAndTheHosts()
		{
			using App app = OpenCampground("Estes Park");
			string screen = app.Run("tap GENERAL INFO");
			Assert.Contains("HtmlLabel \"Check-in is from 1 pm; check-out by 11 am.\"", screen);
			Assert.Contains("[3] Label \"Meet Your Hosts\"", screen);
		}

		[Fact]
		public void GroupsShowTheirPitchAndServices()
		{
			using App app = OpenCampground("Estes Park");
			string screen = app.Run("tap GROUPS");
			Assert.Contains("Label \"Groups and Retreats at Aspen Ridge Renvedor Journey\"", screen);
			Assert.Contains("HtmlLabel \"Pancake breakfast for groups of 10 or more.\"", screen);
		}

		[Fact]
		public void ExtendedStaysShowTheirSpecials()
		{
			using App app = OpenCampground("Estes Park");
			string screen = app.Run("tap EXTENDED STAYS");
			Assert.Contains("== ExtendedStaysPage", screen);
			Assert.Contains("HtmlLabel \"Save 30% on stays of 28 nights or more.\"", screen);
		}

		[Fact]
		public void ABlogPostOpens()
		{
			using App app = OpenCampground("Estes Park");
			app.Run("tap BLOG");
			Assert.Contains("== BlogDetailPage \"Five easy hikes near Estes Park\"", app.Run("tap Five easy hikes near Estes Park"));
		}

		[Fact]
		public void ReviewsByTypeWithTheEmptyTabsText()
		{
			using App app = OpenCampground("Moab");
			string all = app.Run("tap Read More");
			Assert.Contains("== AllReviewsPage", all);
			Assert.Contains("Label \"Windy at night, stake your tent well.\"", all);
			string rv = app.Run("tap RV");
			Assert.Contains("Label \"The hot tub after a day in Arches was heaven.\"", rv);
			Assert.DoesNotContain("Windy at night", rv);
			// A type with no reviews shows the list's empty text, which is drawn as a Label when
			// the list has no rows.
			Assert.Contains("Label \"There are no reviews yet.\"", app.Run("tap Lodging"));
		}

		[Fact]
		public void TheBrandLogoExplainsTheSegments()
		{
			using App app = OpenCampground("Estes Park");
			// imgBrandSegment is matched as an x:Name before any text. The tap goes to the nearest
			// tap gesture at or above the logo.
			string screen = app.Run("tap imgBrandSegment");
			Assert.Contains("== BrandSegmentInfoPage", screen);
			Assert.Contains("\"Journey campgrounds include:\"", screen);
		}
	}
}
