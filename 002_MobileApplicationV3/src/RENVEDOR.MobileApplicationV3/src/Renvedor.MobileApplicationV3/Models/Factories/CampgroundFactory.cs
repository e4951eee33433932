/*
 * Turns campground XML into Campground objects for the app. The async Construct(XElement) walks
 * one campground element section by section: general info, welcome text, directory, amenities,
 * media counts, images, host, social links, awards, hours, special condition, backgrounds, hero
 * items, food services, extended stays, accent photos and blog posts. It builds content URLs from
 * the website URL and alias through CampgroundsBLL.GetContentPath. Amenities come from the private
 * GetCampgroundAmenities(XElement), which maps text values through GetAmenityValue and IsPresent;
 * a public overload builds the same object from a list of amenity names. Three obsolete search
 * methods build lightweight campgrounds from a result document, filter them by name or state, and
 * sort them by name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models.Objects.Campgrounds;

namespace Renvedor.MobileApplicationV3.Models.Factories
{
	public class CampgroundFactory
	{
		#region Campground Load

		/// <summary>
		/// Shared en-US number format, so decimals such as latitude, longitude and prices always
		/// read "12.5" with a dot as the decimal separator, whatever the device culture. Each
		/// decimal parse in this class passes it explicitly.
		/// </summary>
		private static IFormatProvider _usNumberFormatProvider = new CultureInfo("en-US").NumberFormat;

		/// <summary>
		/// Reads required children with Element(...).Value. A missing required element throws
		/// NullReferenceException, and a malformed number or boolean throws a FormatException;
		/// neither is caught, so the whole campground fails. Optional parts are guarded with
		/// Elements(...).Any() and given defaults. The only await is the fallback photo lookup near
		/// the end.
		/// </summary>
		public static async Task<Campground> Construct(XElement campgroundElement)
		{
			// The en-US date format, shared by the season, host and blog post date parses below.
			var usDateFormat = new CultureInfo("en-US").DateTimeFormat;
			var dateStyles = DateTimeStyles.None;

			var campground = new Campground();

			var campgroundSectionElement = campgroundElement.Element("generalinfo");
			// Absent "activatereservations" means reservations are on. When present,
			// Convert.ToBoolean accepts only "true" or "false" in any case, and the value is not
			// trimmed first.
			campground.ActivateReservations = campgroundSectionElement.Elements("activatereservations").Any() ? Convert.ToBoolean(campgroundSectionElement.Element("activatereservations").Value) : true;
			campground.Alias = campgroundSectionElement.Element("alias").Value.Trim();
			campground.Name = campgroundSectionElement.Element("campgroundname").Element("listing").Value.Trim();
			campground.CampgroundID = Convert.ToInt32(campgroundSectionElement.Element("id").Value.Trim());
			// A campground without a "reservationid" element gets OperationID 0.
			campground.OperationID = campgroundSectionElement.Elements("reservationid").Any() ? Convert.ToInt32(campgroundSectionElement.Element("reservationid").Value.Trim()) : 0;
			// The match is exact and case-sensitive after trimming. For example "K2" gives true,
			// while "k2" or a missing element gives false.
			campground.IsK2 = campgroundSectionElement.Elements("type").Any() ? campgroundSectionElement.Element("type").Value.Trim() == "K2" : false;
			// Segmentation is assigned only when the element exists. An unparsable value such as
			// "Other" falls back to Standard through the TryParse failure branch. Without the
			// element, the property keeps whatever Campground initialises it to.
			var segmentation = Campground.SegmentationTypes.Standard;
			if (campgroundSectionElement.Elements("segmentation").Any())
			{
				if (!Enum.TryParse(campgroundSectionElement.Element("segmentation").Value.Trim(), out segmentation))
				{
					segmentation = Campground.SegmentationTypes.Standard;
				}

				campground.Segmentation = segmentation;
			}

			// Latitude and longitude are required, and they parse with the en-US provider. A comma
			// decimal such as "45,5" therefore throws instead of reading as 45.5.
			campground.Latitude = Convert.ToDecimal(campgroundSectionElement.Element("latitude").Value.Trim(), _usNumberFormatProvider);
			campground.Longitude = Convert.ToDecimal(campgroundSectionElement.Element("longitude").Value.Trim(), _usNumberFormatProvider);

			campground.PhoneNumberInformation = campgroundSectionElement.Element("phonenumbers").Element("information").Value.Trim();
			campground.PhoneNumberReservation = campgroundSectionElement.Element("phonenumbers").Element("reservation").Value.Trim();
			campground.FaxNumber = campgroundSectionElement.Element("phonenumbers").Element("fax").Value.Trim();
			// The email is lower-cased. When generalinfo has no usable email, the post-stay
			// "fromemail" under emailpreferences is tried next, and if every level is missing the
			// result is an empty string.
			campground.EmailAddress = campgroundSectionElement.Elements("email").Any() ? campgroundSectionElement.Element("email").Value.Trim().ToLower() : string.Empty;
			if (string.IsNullOrEmpty(campground.EmailAddress))
			{
				campground.EmailAddress = campgroundElement.Elements("emailpreferences").Any() && campgroundElement.Element("emailpreferences").Elements("poststay").Any() && campgroundElement.Element("emailpreferences").Element("poststay").Elements("fromemail").Any() ? campgroundElement.Element("emailpreferences").Element("poststay").Element("fromemail").Value.Trim().ToLower() : string.Empty;
			}

			campground.WebsiteUrl = campgroundSectionElement.Element("website").Element("url").Value.Trim();
			if (!string.IsNullOrEmpty(campground.WebsiteUrl))
			{
				campground.WebsiteUrl = !campground.WebsiteUrl.Contains("http://") && !campground.WebsiteUrl.Contains("https://") ? "http://" + campground.WebsiteUrl : campground.WebsiteUrl;
			}

			//External Website Url
			if (campgroundSectionElement.Element("website").Elements("external").Any())
			{
				// Uses the same prefix rule as the main website URL, but is applied only when an
				// "external" child exists.
				campground.ExternalWebsiteUrl = campgroundSectionElement.Element("website").Element("external").Value.Trim();
				if (!string.IsNullOrEmpty(campground.ExternalWebsiteUrl))
				{
					campground.ExternalWebsiteUrl = !campground.ExternalWebsiteUrl.Contains("http://") && !campground.ExternalWebsiteUrl.Contains("https://") ? "http://" + campground.ExternalWebsiteUrl : campground.ExternalWebsiteUrl;
				}
			}

			//CAMPGROUND ALERT
			if (campgroundSectionElement.Elements("alert").Any())
			{
				var alertText = "";
				// An alert appears in two shapes. If it has a "description" child, the id and
				// description are read, and the id is then required. Otherwise the alert element's
				// own text is the message and AlertID is left unset.
				if (campgroundSectionElement.Element("alert").Elements("description").Any())
				{
					campground.AlertID = campgroundSectionElement.Element("alert").Element("id").Value.Trim();
					alertText = campgroundSectionElement.Element("alert").Element("description").Value.Trim();
				}
				else
				{
					alertText = campgroundSectionElement.Element("alert").Value.Trim();
				}

				campground.Alert = alertText;
			}

			campground.Address = campgroundSectionElement.Element("addresses").Element("physical").Element("address").Value.Trim();
			campground.City = campgroundSectionElement.Element("addresses").Element("physical").Element("city").Value.Trim();
			campground.StateProvince = campgroundSectionElement.Element("addresses").Element("physical").Element("state").Value.Trim();
			campground.StateProvinceCode = campgroundSectionElement.Element("addresses").Element("physical").Element("stateabbrev").Value.Trim();
			campground.PostalCode = campgroundSectionElement.Element("addresses").Element("physical").Element("zip").Value.Trim();
			campground.Country = campgroundSectionElement.Element("addresses").Element("physical").Element("country").Value.Trim();

			// "scoutprogram" and "kampgreenprogram" are required. The first must read "true" or
			// "false" and the second must be an integer.
			campground.HasScoutProgram = Convert.ToBoolean(campgroundSectionElement.Element("scoutprogram").Value.Trim());
			campground.ScoutProgramDescription = campgroundSectionElement.Element("scoutprogramdescription").Value.Trim();

			campground.KampGreenProgram = Convert.ToInt32(campgroundSectionElement.Element("kampgreenprogram").Value.Trim());

			// Season is always non-null, so callers can read it even when the XML has no season
			// element.
			campground.Season = new Season();
			if (campgroundSectionElement.Elements("season").Any())
			{
				var openDate = new DateTime();
				var closeDate = new DateTime();
				// SeasonDates stays unset unless at least one seasondate exists, so callers must
				// allow null.
				if (campgroundSectionElement.Element("season").Elements("seasondates").Any() && campgroundSectionElement.Element("season").Element("seasondates").Elements("seasondate").Any())
				{
					campground.Season.SeasonDates = new List<SeasonDate>();
					foreach (var seasonDateElement in campgroundSectionElement.Element("season").Element("seasondates").Elements("seasondate"))
					{
						// A date that fails to parse leaves DateTime.MinValue. TryParse overwrites
						// openDate and closeDate on every pass, so no value carries over from the
						// previous seasondate.
						DateTime.TryParse(seasonDateElement.Element("opendate").Value.Trim(), usDateFormat, dateStyles, out openDate);
						DateTime.TryParse(seasonDateElement.Element("closedate").Value.Trim(), usDateFormat, dateStyles, out closeDate);
						campground.Season.SeasonDates.Add(new SeasonDate
						{
							OpenDate = openDate,
							CloseDate = closeDate,
						});
					}
				}

				// "openallyear" is required once a season element exists. Any case of "true"
				// counts as open all year; every other text is false.
				campground.Season.OpenAllYear = campgroundSectionElement.Element("season").Element("openallyear").Value.Trim().ToLower() == "true" ? true : false;
				// A missing description yields null, not an empty string, unlike the directory
				// fields below.
				campground.Season.SeasonDescription = campgroundSectionElement.Elements("season").Elements("description").Any() ? campgroundSectionElement.Element("season").Element("description").Value.Trim() : null;
			}

			// The welcomemessage element and both of its children are required.
			campground.IntroductionMessage = campgroundElement.Element("welcomemessage").Element("introduction").Value.Trim();
			campground.DescriptionMessage = campgroundElement.Element("welcomemessage").Element("description").Value.Trim();

			campground.DrivingDirections = campgroundElement.Elements("directory").Any() && campgroundElement.Element("directory").Elements("directions").Any() ? campgroundElement.Element("directory").Element("directions").Value.Trim() : string.Empty;
			campground.DirectoryCopy = campgroundElement.Elements("directory").Any() && campgroundElement.Element("directory").Elements("copy").Any() ? campgroundElement.Element("directory").Element("copy").Value.Trim() : string.Empty;

			// Amenities are parsed from the "amenities" element, which must exist or the call
			// throws.
			campground.CampgroundAmenities = CampgroundFactory.GetCampgroundAmenities(campgroundElement);

			// HotDealCount is the number of hotdeal elements, or 0 when the list is absent.
			campground.HotDealCount = campgroundElement.Elements("hotdeals").Any() && campgroundElement.Element("hotdeals").Elements("hotdeal").Any() ? campgroundElement.Element("hotdeals").Elements("hotdeal").Count() : 0;
			campground.HotDealActiveWebCount = 0;
			if (campground.HotDealCount > 0)
			{
				try
				{
					// HotDealsBLL.DisplayHotDeal decides, from the public flag, display start and
					// end dates and valid end date, whether each hot deal counts. If any hot deal
					// lacks one of those four elements, or the check throws, the catch sets the
					// active count to 1.
					campground.HotDealActiveWebCount = campgroundElement.Element("hotdeals").Elements("hotdeal").Where(hotdeal => HotDealsBLL.DisplayHotDeal(hotdeal.Element("public").Value, hotdeal.Element("displaystartdate").Value, hotdeal.Element("displayenddate").Value, (hotdeal.Element("validenddate").Value))).Count();
				}
				catch
				{
					campground.HotDealActiveWebCount = 1;
				}
			}

			campground.PhotoAlbumCount = campgroundElement.Elements("photoalbums").Any() && campgroundElement.Element("photoalbums").Elements("photoalbum").Any() ? campgroundElement.Element("photoalbums").Elements("photoalbum").Count() : 0;
			campground.NewsCount = campgroundElement.Elements("campnews").Any() && campgroundElement.Element("campnews").Elements("news").Any() ? campgroundElement.Element("campnews").Elements("news").Count() : 0;
			campground.VideoCount = campgroundElement.Elements("videos").Any() && campgroundElement.Element("videos").Elements("video").Any() ? campgroundElement.Element("videos").Elements("video").Count() : 0;
			campground.VirtualTourCount = campgroundElement.Elements("vrtours").Any() && campgroundElement.Element("vrtours").Elements("tour").Any() ? campgroundElement.Element("vrtours").Elements("tour").Count() : 0;
			
			// Events are null when absent, and then EventCount and the per-category counts are
			// left unset.
			var eventElements = campgroundElement.Elements("events").Any() && campgroundElement.Element("events").Elements("item").Any() ? campgroundElement.Element("events").Elements("item") : null;
			if (eventElements != null)
			{
				campground.EventCount = eventElements.Count();
				if (eventElements.Elements("category").Any())
				{
					// Category text is compared with the enum member name, exactly and
					// case-sensitively. For example "Local" counts toward EventLocalCount, while
					// "local" counts toward neither.
					campground.EventLocalCount = eventElements.Elements("category").Count(e => e.Value == Event.CategoryTypes.Local.ToString());
					campground.EventCampgroundCount = eventElements.Elements("category").Count(e => e.Value == Event.CategoryTypes.Campground.ToString());
				}
			}
			campground.AttractionCount = campgroundElement.Elements("attractions").Any() && campgroundElement.Element("attractions").Elements("item").Any() ? campgroundElement.Element("attractions").Elements("item").Count() : 0;
			
			var activityElements = campgroundElement.Elements("activities").Any() && campgroundElement.Element("activities").Elements("item").Any() ? campgroundElement.Element("activities").Elements("item") : null;
			if (activityElements != null)
			{
				campground.ActivityCount = activityElements.Count();
				if (activityElements.Elements("category").Any())
				{
					// Uses the same case-sensitive name comparison as events, against
					// Activity.CategoryTypes.
					campground.ActivityLocalCount = activityElements.Elements("category").Count(e => e.Value == Activity.CategoryTypes.Local.ToString());
					campground.ActivityCampgroundCount = activityElements.Elements("category").Count(e => e.Value == Activity.CategoryTypes.Campground.ToString());
				}
			}
			// True only when at least one group element exists. Only then does
			// GroupFactory.Construct run, so Group stays unset for campgrounds without groups.
			campground.HasGroups = campgroundElement.Elements("groups").Any() && campgroundElement.Element("groups").Elements("group").Any() ? campgroundElement.Element("groups").Elements("group").Count() > 0 : false;
			if (campground.HasGroups)
			{
				campground.Group = GroupFactory.Construct(campgroundElement);
			}

			campground.HasExtendedStays = campgroundElement.Elements("extendedstays").Any() && campgroundElement.Element("extendedstays").Elements("extendedstay").Any() ? campgroundElement.Element("extendedstays").Elements("extendedstay").Count() > 0 : false;
			
			campground.GeneralInfoCount = campgroundElement.Elements("generalinfos").Any() && campgroundElement.Element("generalinfos").Elements("item").Any() ? campgroundElement.Element("generalinfos").Elements("item").Count() : 0;
			
			// Counts photos across every album together. For example, two albums with 3 and 4
			// photos give a PhotoCount of 7.
			campground.PhotoCount = campgroundElement.Elements("photoalbums").Any() && campgroundElement.Element("photoalbums").Elements("photoalbum").Elements("photos").Elements("photo").Any() ? campgroundElement.Element("photoalbums").Elements("photoalbum").Elements("photos").Elements("photo").Count() : 0;

			campground.CoverPhotoCount = campgroundElement.Elements("coverphotos").Any() && campgroundElement.Element("coverphotos").Elements("coverphoto").Any() ? campgroundElement.Element("coverphotos").Elements("coverphoto").Count() : 0;
			campground.BackgroundPhotoCount = campgroundElement.Elements("backgroundphotos").Any() && campgroundElement.Element("backgroundphotos").Elements("backgroundphoto").Any() ? campgroundElement.Element("backgroundphotos").Elements("backgroundphoto").Count() : 0;

			// Takes the url of the first photo in document order across all albums, which is the
			// first photo of the first album that has any. It is then rewritten through
			// PhotoFactory.GetNewImagePath against the campground content path.
			campground.CampgroundImage = campgroundElement.Elements("photoalbums").Any() && campgroundElement.Element("photoalbums").Elements("photoalbum").Elements("photos").Elements("photo").Any() ? campgroundElement.Element("photoalbums").Elements("photoalbum").Elements("photos").Elements("photo").First().Element("url").Value.Trim() : "";
			if (!string.IsNullOrEmpty(campground.CampgroundImage))
			{
				campground.CampgroundImage = PhotoFactory.GetNewImagePath(CampgroundsBLL.GetContentPath(campground.WebsiteUrl, campground.Alias), campground.CampgroundImage);
			}

			//for campground heroitem or fallback to backgroundphoto
			var campgroundImageRelativeUrl = string.Empty;
			// DefaultImage prefers the first hero item's photo under
			// "/content/campgrounds/{alias}/heroitems/". Otherwise it uses the first background
			// photo's url under ".../backgrounds/". When neither exists it is an empty string.
			var heroItemsPresent = campgroundElement.Elements("heroitems").Any();
			var backgroundphotosPresent = campgroundElement.Elements("backgroundphotos").Any();
			if (heroItemsPresent && campgroundElement.Element("heroitems") != null && campgroundElement.Element("heroitems").Elements("heroitem").Any())
			{
				var photo = campgroundElement.Element("heroitems").Elements("heroitem").FirstOrDefault().Element("photo").Value.Trim();
				campgroundImageRelativeUrl = "/content/campgrounds/" + campground.Alias + "/heroitems/" + photo;
			}
			else if (backgroundphotosPresent && campgroundElement.Element("backgroundphotos") != null && campgroundElement.Element("backgroundphotos").Elements("photo").Any())
			{
				var photo = campgroundElement.Element("backgroundphotos").Elements("photo").FirstOrDefault().Element("url").Value.Trim();
				campgroundImageRelativeUrl = "/content/campgrounds/" + campground.Alias + "/backgrounds/" + photo;
			}
			campground.DefaultImage = campgroundImageRelativeUrl;

			// Site map image and PDF are null when absent. When present, they are appended after
			// the content path plus "sitemap/".
			campground.SiteMapImage = campgroundElement.Elements("sitemap").Any() && campgroundElement.Element("sitemap").Elements("image").Any() ? campgroundElement.Element("sitemap").Element("image").Value.Trim() : null;
			if (!string.IsNullOrEmpty(campground.SiteMapImage))
			{
				campground.SiteMapImage = CampgroundsBLL.GetContentPath(campground.WebsiteUrl, campground.Alias) + "sitemap/" + campground.SiteMapImage;
			}
			campground.SiteMapPdf = campgroundElement.Elements("sitemap").Any() && campgroundElement.Element("sitemap").Elements("pdf").Any() ? campgroundElement.Element("sitemap").Element("pdf").Value.Trim() : null;
			if (!string.IsNullOrEmpty(campground.SiteMapPdf))
			{
				campground.SiteMapPdf = CampgroundsBLL.GetContentPath(campground.WebsiteUrl, campground.Alias) + "sitemap/" + campground.SiteMapPdf;
			}

			//Original camp has no photos showing up in the galleries; default to using photos gallery
			if (string.IsNullOrEmpty(campground.CampgroundImage))
			{
				// This path runs only when no album photo was found. It uses the first entry of
				// the separate "photos" list and awaits PhotoFactory.Construct to resolve it
				// before building the image path.
				if (campgroundElement.Elements("photos").Any() && campgroundElement.Element("photos").Element("photo") != null)
				{
					var photoName = campgroundElement.Element("photos").Element("photo").Element("url").Value.Trim();
					var photo = await PhotoFactory.Construct(campgroundElement, photoName);
					campground.CampgroundImage = PhotoFactory.GetNewImagePath(CampgroundsBLL.GetContentPath(campground.WebsiteUrl, campground.Alias), photo.Url);
				}
			}

			// Always set, whether or not the map exists. It is the content path plus
			// "documents/map_" and the numeric id. For example, id 123 gives
			// "documents/map_123.gif".
			campground.LocatorMap = CampgroundsBLL.GetContentPath(campground.WebsiteUrl, campground.Alias) + "documents/map_" + campground.CampgroundID.ToString() + ".gif";

			// CampgroundHost is always non-null. When a host element exists, ownersince, name,
			// description, phototype and quote are all required.
			campground.CampgroundHost = new Host();
			if (campgroundElement.Elements("host").Any())
			{
				var ownerSince = new DateTime();
				// An unparsable or empty "ownersince" leaves DateTime.MinValue.
				DateTime.TryParse(campgroundElement.Element("host").Element("ownersince").Value.Trim(), usDateFormat, dateStyles, out ownerSince);

				campground.CampgroundHost.OwnerSince = ownerSince;
				campground.CampgroundHost.Name = campgroundElement.Element("host").Element("name").Value.Trim();
				campground.CampgroundHost.Description = campgroundElement.Element("host").Element("description").Value.Trim();
				campground.CampgroundHost.PhotoType = campgroundElement.Element("host").Element("phototype").Value.Trim();
				// Photo is set only for a non-blank value, and is then prefixed with the content
				// path plus "host/"; otherwise it keeps its default.
				if (campgroundElement.Element("host").Element("photo") != null && !string.IsNullOrEmpty(campgroundElement.Element("host").Element("photo").Value.Trim()))
				{
					campground.CampgroundHost.Photo = CampgroundsBLL.GetContentPath(campground.WebsiteUrl, campground.Alias) + "host/" + campgroundElement.Element("host").Element("photo").Value.Trim();
				}

				campground.CampgroundHost.Quote = campgroundElement.Element("host").Element("quote").Value.Trim();
			}

			campground.SocialLinks = new List<SocialLink>();
			var socialLink = new SocialLink();
			// The "social" element is required. Items whose whole text is blank are skipped.
			foreach (var item in (from el in campgroundElement.Element("social").Elements("item") select el))
			{
				if (!string.IsNullOrEmpty(item.Value.Trim()))
				{
					socialLink = new SocialLink();
					try
					{
						// An unknown type name, or a missing type or linkurl child, throws inside
						// the try. The catch drops that one link and the loop continues with the
						// next item.
						socialLink.Type = (SocialLink.SocialTypes)Enum.Parse(typeof(SocialLink.SocialTypes), item.Element("type").Value);
						socialLink.LinkUrl = item.Element("linkurl").Value.Trim();
						campground.SocialLinks.Add(socialLink);
					}
					catch (Exception)
					{
					}
				}
			}

			campground.Awards = new List<Award>();
			var award = new Award();
			bool foundFounders = false, foundPresidents = false;
			// The "awards" element is required. Each child element is one award, and the element
			// name itself becomes the award Type.
			foreach (var item in (from el in campgroundElement.Element("awards").Elements() select el))
			{
				if (!string.IsNullOrEmpty(item.Value.Trim()))
				{
					//Regex to find the year within the image name
					var foundYear = 0;
					award = new Award();
					award.Type = item.Name.ToString();
					award.AwardUrl = "/content/images/" + item.Value.Trim();
					// Takes the first run of four digits in the image path. A file name with five
					// digits matches only the first four.
					var yearMatch = Regex.Match(award.AwardUrl, @"\d{4}", RegexOptions.IgnoreCase);
					foundYear = yearMatch.Success ? Convert.ToInt32(yearMatch.Value) : 0;

					// Only awards from the current or previous year are kept. If the current year
					// is Y, a file naming Y or Y-1 is kept, Y-2 is skipped, and a name with no
					// four-digit run gives 0 and is always kept.
					if ((foundYear != 0) && (((System.DateTime.Now.Year - 1) != foundYear) && ((System.DateTime.Now.Year) != foundYear)))
					{
						continue;
					}

					// Maps the three known element names to display titles. Any other type keeps a
					// null Title but is still added.
					switch (award.Type)
					{
						case "presidentsawardimage":
							award.Title = "President's Award";
							break;

						case "foundersawardimage":
							award.Title = "RENVEDOR Founder's Award";
							break;

						case "koaoftheyearimage":
							award.Title = "Campground of the Year";
							break;

						default:
							break;
					}

					if (((award.Type == "foundersawardimage") && (foundFounders)) || ((award.Type == "presidentsawardimage") && (foundPresidents)))
					{
						continue;
					}

					campground.Awards.Add(award);
				}
			}

			campground.MarketingMessage = new MarketingMessage();
			if (campgroundElement.Elements("marketingmessage").Any())
			{
				campground.MarketingMessage.Description = campgroundElement.Element("marketingmessage").Element("description").Value.Trim();
			}

			campground.OperatingHours = new List<OperatingHours>();
			if (campgroundElement.Elements("operatinghours").Any())
			{
				// Collects dayoperatinghours from every operatinghours element. Each entry needs
				// dayofweek and an isopen value of "true" or "false".
				foreach (var dayOfWeekElement in (from doh in campgroundElement.Elements("operatinghours").Elements("dayoperatinghours") select doh))
				{
					var dayofWeekItem = new OperatingHours
					{
						DayOfWeek = dayOfWeekElement.Element("dayofweek").Value.Trim(),
						IsOpen = Convert.ToBoolean(dayOfWeekElement.Element("isopen").Value.Trim()),
					};
					if (dayofWeekItem.IsOpen)
					{
						// Opening and closing minutes are read, and required, only for open days.
						// Closed days keep the defaults.
						dayofWeekItem.OpeningMinute = Convert.ToInt32(dayOfWeekElement.Element("openingminute").Value.Trim());
						dayofWeekItem.ClosingMinute = Convert.ToInt32(dayOfWeekElement.Element("closingminute").Value.Trim());
					}

					campground.OperatingHours.Add(dayofWeekItem);
				}

				// Sorting happens after all days are added and uses DayOfWeekComparer. The
				// resulting order comes from that comparer, not from document order.
				campground.OperatingHours.Sort(new DayOfWeekComparer());
			}

			// SpecialCondition is always non-null. Its fields are filled only when an "id" child
			// exists; title, description and category are then required.
			campground.SpecialCondition = new SpecialCondition();
			if (campgroundElement.Elements("specialcondition").Any())
			{
				var specialConditionElement = campgroundElement.Element("specialcondition");
				if (specialConditionElement?.Element("id")?.Value != null)
				{
					campground.SpecialCondition.SpecialConditionID = specialConditionElement.Element("id").Value.Trim();
					campground.SpecialCondition.Title = specialConditionElement.Element("title").Value.Trim();
					campground.SpecialCondition.Description = specialConditionElement.Element("description").Value.Trim();
					campground.SpecialCondition.Category = specialConditionElement.Element("category").Value.Trim();
				}
			}

			campground.BackgroundPhotos = new List<BackgroundPhoto>();
			if (campgroundElement.Elements("backgroundphotos").Any())
			{
				foreach (var item in (from el in campgroundElement.Element("backgroundphotos").Elements("photo") select el))
				{
					var background = new BackgroundPhoto
					{
						Title = item.Element("title").Value.ToString(),
						ImageUrl = AppSettings.BaseImageUrl + CampgroundsBLL.GetContentPath(string.Empty, campground.Alias) + "backgrounds/" + item.Element("url").Value.ToString()
					};

					campground.BackgroundPhotos.Add(background);
				}
			}

			campground.HeroItems = new List<HeroItem>();
			if (campgroundElement.Elements("heroitems").Any())
			{
				// Only the first hero item is used, so HeroItems holds at most one entry. Its
				// photo, marketingmessage, calltoactiontext and calltoactionurl children are all
				// required.
				var item = campgroundElement.Element("heroitems").Elements("heroitem").FirstOrDefault();
				if (item != null)
				{
					var heroItem = new HeroItem
					{
						Photo = AppSettings.BaseImageUrl + CampgroundsBLL.GetContentPath(string.Empty, campground.Alias) + "heroitems/" + item.Element("photo").Value,
						MarketingMessage = item.Element("marketingmessage").Value,
						CallToActionText = item.Element("calltoactiontext").Value,
						CallToActionUrl = item.Element("calltoactionurl").Value
					};

					campground.HeroItems.Add(heroItem);
				}
			}

			campground.FoodServices = new List<FoodService>();
			FoodService foodService = null;
			if (campgroundElement.Elements("foodservices").Any() && campgroundElement.Elements("foodservices").Elements("foodservice").Any())
			{
				var campgroundAlias = campgroundElement.Element("generalinfo").Element("alias").Value.Trim();
				var campgroundWebsiteUrl = campgroundElement.Element("generalinfo").Element("website").Element("url").Value.Trim();
				// Each food service carries nested menus, which hold items with sub-items and
				// photos, plus menu uploads, hours, photos and specials. Every list is created
				// empty first, so callers never see null for them.
				foreach (var foodServiceElement in (campgroundElement.Element("foodservices").Elements("foodservice")))
				{
					foodService = new FoodService();
					foodService.Alias = foodServiceElement.Element("alias").Value;
					foodService.Title = foodServiceElement.Element("title").Value;
					foodService.Description = foodServiceElement.Element("description").Value;

					foodService.Menus = new List<FoodServiceMenu>();
					if (foodServiceElement.Elements("menus").Any() && foodServiceElement.Elements("menus").Elements("menu").Any())
					{
						foreach (var foodServiceMenuElement in foodServiceElement.Elements("menus").Elements("menu"))
						{
							var foodServiceMenu = new FoodServiceMenu();
							foodServiceMenu.Title = foodServiceMenuElement.Element("title").Value;
							foodServiceMenu.Description = foodServiceMenuElement.Element("description").Value;
							// The "order" value is converted to a 16-bit number. Values outside
							// -32768 to 32767, or non-numeric text, throw.
							foodServiceMenu.OrderNum = Convert.ToInt16(foodServiceMenuElement.Element("order").Value);

							foodServiceMenu.MenuItems = new List<FoodServiceMenuItem>();
							if (foodServiceMenuElement.Elements("menuitems").Any() && foodServiceMenuElement.Elements("menuitems").Elements("menuitem").Any())
							{
								foreach (var foodServiceMenuItemElement in foodServiceMenuElement.Elements("menuitems").Elements("menuitem"))
								{
									var foodServiceMenuItem = new FoodServiceMenuItem();
									foodServiceMenuItem.Title = foodServiceMenuItemElement.Element("title").Value;
									foodServiceMenuItem.Description = foodServiceMenuItemElement.Element("description").Value;
									// Menu item prices are required and use the en-US format, for
									// example "4.50" reads as 4.50m.
									foodServiceMenuItem.Price = Convert.ToDecimal(foodServiceMenuItemElement.Element("price").Value, _usNumberFormatProvider);
									foodServiceMenuItem.OrderNum = Convert.ToInt16(foodServiceMenuItemElement.Element("order").Value);
									// Enum.Parse is case-sensitive here and is not caught. An
									// unknown category name fails the whole campground, unlike
									// social links.
									foodServiceMenuItem.Category = (FoodServiceMenuItem.FoodServiceMenuCategories)Enum.Parse(typeof(FoodServiceMenuItem.FoodServiceMenuCategories), foodServiceMenuItemElement.Element("category").Value);
										foodServiceMenuItem.SubItems = new List<FoodServiceMenuSubItem>();
									if (foodServiceMenuItemElement.Elements("subitems").Any() && foodServiceMenuItemElement.Elements("subitems").Elements("subitem").Any())
									{
										foreach (var subItem in foodServiceMenuItemElement.Elements("subitems").Elements("subitem"))
										{
											var menuItem = new FoodServiceMenuSubItem
											{
												Title = !string.IsNullOrEmpty(subItem.Element("title")?.Value) ? subItem.Element("title")?.Value : string.Empty,
												Price = !string.IsNullOrEmpty(subItem.Element("price")?.Value) ? decimal.TryParse(subItem.Element("price").Value, NumberStyles.Number, _usNumberFormatProvider, out decimal parsedPrice) ? parsedPrice : decimal.Zero : decimal.Zero,
												OrderNum = !string.IsNullOrEmpty(subItem.Element("order")?.Value) ? int.TryParse(subItem.Element("order").Value, out int parsedOrderNum) ? parsedOrderNum : default : default,
											};
											foodServiceMenuItem.SubItems.Add(menuItem);
										}
									}

									foodServiceMenuItem.Photos = new List<FoodServiceMenuItemPhoto>();
									if (foodServiceMenuItemElement.Elements("photos").Any() && foodServiceMenuItemElement.Elements("photos").Elements("photo").Any())
									{
										foreach (var foodServiceMenuItemPhotoElement in foodServiceMenuItemElement.Elements("photos").Elements("photo"))
										{
											var foodServiceMenuItemPhoto = new FoodServiceMenuItemPhoto();
											foodServiceMenuItemPhoto.Title = foodServiceMenuItemPhotoElement.Element("title").Value;
											// Photo URLs are the content path plus "foodservices/"
											// plus the raw url text, with no trimming.
											foodServiceMenuItemPhoto.Url = CampgroundsBLL.GetContentPath(campgroundWebsiteUrl, campgroundAlias) + "foodservices/" + foodServiceMenuItemPhotoElement.Element("url").Value;
											foodServiceMenuItem.Photos.Add(foodServiceMenuItemPhoto);
										}
									}

									foodServiceMenu.MenuItems.Add(foodServiceMenuItem);
								}
							}

							foodService.Menus.Add(foodServiceMenu);
						}
					}

					foodService.MenuUploads = new List<FoodServiceMenuUpload>();
					if (foodServiceElement.Elements("menuuploads").Any() && foodServiceElement.Elements("menuuploads").Elements("menu").Any())
					{
						foodService.MenuUploads = new List<FoodServiceMenuUpload>();
						foreach (var menuUploadElement in foodServiceElement.Elements("menuuploads").Elements("menu"))
						{
							var foodServiceMenuUpload = new FoodServiceMenuUpload();
							foodServiceMenuUpload.Title = menuUploadElement.Element("title").Value;
							foodServiceMenuUpload.Url = CampgroundsBLL.GetContentPath(campgroundWebsiteUrl, campgroundAlias) + "foodservices/" + menuUploadElement.Element("url").Value;
							foodService.MenuUploads.Add(foodServiceMenuUpload);
						}
					}

					foodService.Hours = new List<FoodServiceHours>();
					// The food service's "hours" element holds child elements also named "hours",
					// and each child has its own "hours" text value.
					if (foodServiceElement.Elements("hours").Any() && foodServiceElement.Elements("hours").Elements("hours").Any())
					{
						foreach (var foodServiceHoursElement in foodServiceElement.Elements("hours").Elements("hours"))
						{
							var foodServiceHour = new FoodServiceHours();
							foodServiceHour.Title = foodServiceHoursElement.Element("title").Value;
							foodServiceHour.Hours = foodServiceHoursElement.Element("hours").Value;
							// Days split on commas without trimming. For example, "Mon,Tue" gives
							// ["Mon","Tue"], while "Mon, Tue" gives ["Mon"," Tue"].
							foodServiceHour.Days = foodServiceHoursElement.Element("days").Value.Split(',').ToList();
							// These dates are converted without a format provider, so they parse
							// with the device's current culture, unlike the en-US dates elsewhere.
							foodServiceHour.StartDate = Convert.ToDateTime(foodServiceHoursElement.Element("startdate").Value);
							foodServiceHour.EndDate = Convert.ToDateTime(foodServiceHoursElement.Element("enddate").Value);
							foodService.Hours.Add(foodServiceHour);
						}
					}

					foodService.Photos = new List<FoodServicePhoto>();
					if (foodServiceElement.Elements("photos").Any() && foodServiceElement.Elements("photos").Elements("photo").Any())
					{
						foreach (var foodServicePhotoElement in foodServiceElement.Elements("photos").Elements("photo"))
						{
							var foodPhoto = new FoodServicePhoto();
							foodPhoto.Title = foodServicePhotoElement.Element("title").Value;
							foodPhoto.Url = CampgroundsBLL.GetContentPath(campgroundWebsiteUrl, campgroundAlias) + "foodservices/" + foodServicePhotoElement.Element("url").Value;
							// Size and crop values default to 0 when their element is missing.
							// Width and height are trimmed first; x, y, x2 and y2 are not.
							foodPhoto.Width = foodServicePhotoElement.Element("width") != null ? Convert.ToInt32(foodServicePhotoElement.Element("width").Value.Trim()) : 0;
							foodPhoto.Height = foodServicePhotoElement.Element("height") != null ? Convert.ToInt32(foodServicePhotoElement.Element("height").Value.Trim()) : 0;
							foodPhoto.X = foodServicePhotoElement.Element("x") != null ? Convert.ToInt32(foodServicePhotoElement.Element("x").Value) : 0;
							foodPhoto.Y = foodServicePhotoElement.Element("y") != null ? Convert.ToInt32(foodServicePhotoElement.Element("y").Value) : 0;
							foodPhoto.X2 = foodServicePhotoElement.Element("x2") != null ? Convert.ToInt32(foodServicePhotoElement.Element("x2").Value) : 0;
							foodPhoto.Y2 = foodServicePhotoElement.Element("y2") != null ? Convert.ToInt32(foodServicePhotoElement.Element("y2").Value) : 0;
							foodService.Photos.Add(foodPhoto);
						}
					}

					foodService.Specials = new List<FoodServiceSpecial>();
					if (foodServiceElement.Elements("specials").Any() && foodServiceElement.Elements("specials").Elements("special").Any())
					{
						foreach (var foodServiceSpecialElement in foodServiceElement.Elements("specials").Elements("special"))
						{
							var foodServiceSpecial = new FoodServiceSpecial();
							foodServiceSpecial.Title = foodServiceSpecialElement.Element("title").Value;
							foodServiceSpecial.Description = foodServiceSpecialElement.Element("description").Value;
							foodService.Specials.Add(foodServiceSpecial);
						}
					}

					campground.FoodServices.Add(foodService);
				}
			}

			// Extended stays are built by ExtendedStayFactory from the whole campground element.
			// This is separate from the HasExtendedStays flag computed earlier.
			campground.ExtendedStays = ExtendedStayFactory.ConstructExtendedStaysList(campgroundElement);

			campground.AccentPhotos = new List<AccentPhoto>();
            if (campgroundElement.Elements("accentphotos").Any())
            {
                foreach (var item in (from el in campgroundElement.Element("accentphotos").Elements("accentphoto") select el))
                {
                    var accentPhoto = new AccentPhoto();
                    // Missing photo gives null. A section is parsed ignoring case, and an unknown
                    // name falls back to the enum's default member. A missing or empty section
                    // leaves Section unset.
                    accentPhoto.Photo = item.Element("photo")?.Value;
                    if (!string.IsNullOrEmpty(item.Element("section")?.Value))
                    {
                        accentPhoto.Section = (AccentPhoto.ContentCategory)(Enum.TryParse<AccentPhoto.ContentCategory>(item.Element("section").Value, true, out AccentPhoto.ContentCategory category) ? category : default);
                    }
                    campground.AccentPhotos.Add(accentPhoto);
                }
            }

			campground.BlogPosts = new List<BlogPost>();
            if (campgroundElement.Elements("blogposts")?.Any() ?? false)
            {
                foreach (var item in campgroundElement.Elements("blogposts").Elements("post"))
                {
                    var post = new BlogPost();
                    // Blog post fields use null-conditional access, so any missing element yields
                    // null instead of throwing.
                    post.Photo = item.Element("photo")?.Value.Trim();
                    post.Title = item.Element("title")?.Value.Trim();
                    post.TitleOverride = item.Element("titleoverride")?.Value.Trim();
                    post.MetaDescriptionOverride = item.Element("metadescriptionoverride")?.Value.Trim();
                    post.Slug = item.Element("slug")?.Value.Trim();
                    post.Description = item.Element("description")?.Value.Trim();
                    // A missing flag passes null to Convert.ToBoolean, which returns false.
                    // Present text must still be "true" or "false".
                    post.UseDatePublishedForSorting = Convert.ToBoolean(item.Element("usedatepublishedforsorting")?.Value.Trim());
                    DateTime datePublished;
                    DateTime dateAdded;
                    // Missing or unparsable publish and added dates leave DateTime.MinValue.
                    DateTime.TryParse(item.Element("datepublished")?.Value.Trim(), usDateFormat, dateStyles, out datePublished);
                    DateTime.TryParse(item.Element("dateadded")?.Value.Trim(), usDateFormat, dateStyles, out dateAdded);
                    post.DatePublished = datePublished;
                    post.DateAdded = dateAdded;

                    //Get documents
                    if (item.Element("documents")?.Elements("document")?.Any() ?? false)
                    {
                        // Documents stays unset when the post has no document elements, so callers
                        // must allow null.
                        post.Documents = ConstructDocuments(item);
                    }

                    campground.BlogPosts.Add(post);
                }
            }

			return campground;
		}

		/// <summary>
		/// Constructs the documents.
		/// </summary>
		/// <param name="xElement">The x element.</param>
		/// <returns></returns>
		private static List<Document> ConstructDocuments(XElement xElement)
		{
			// Comparing with "!= true" treats a missing documents element the same as an empty
			// one, and both return null, not an empty list.
			if (xElement.Element("documents")?.Elements("document")?.Any() != true)
			{
				return null;
			}

			var documents = new List<Document>();
			foreach (var documentElement in xElement.Element("documents").Elements("document"))
			{
				var document = new Document();
				// The document title comes from the "text" child. Any missing child gives a null
				// field.
				document.Title = documentElement.Element("text")?.Value.Trim();
				document.ContentType = documentElement.Element("contenttype")?.Value.Trim();
				document.DocumentPath = documentElement.Element("documentpath")?.Value.Trim();
				documents.Add(document);
			}

			return documents;
		}

		/// <summary>
		/// Campground Name Search - constructs a simple list of campground objects based upon an XDocument Result set and search paramete
		/// </summary>
		/// <param name="campgroundsDocument"><see cref="XDocument"/></param>
		/// <param name="keyword">search parameter (campground name)</param>
		[Obsolete("Doesn't construct a full campground or one with the correct values.")]
		public static List<Campground> ConstructByCampgroundNameSearch(XDocument campgroundsDocument, string keyword)
		{
			// Lowercases both sides and keeps campgrounds whose name contains every
			// space-separated keyword. The query is deferred and runs when ToList is called.
			var campgrounds =
				from campground in campgroundsDocument.Elements("campgrounds").Elements("campground")
				where ContainsAny(campground.Element("name").Value.ToLower(), keyword.ToLower())
				select new Campground
				{
					// The image path zero-pads the id to five digits. For example, id 42 gives
					// "/content/campgroundimages/00042/" followed by the image file name.
					CampgroundID = Convert.ToInt32(campground.Element("id").Value),
					Latitude = Convert.ToDecimal(campground.Element("latitude").Value, _usNumberFormatProvider),
					Longitude = Convert.ToDecimal(campground.Element("longitude").Value, _usNumberFormatProvider),
					Name = campground.Element("name").Value,
					Alias = campground.Element("alias").Value,
					Address = campground.Element("address").Value,
					City = campground.Element("city").Value,
					StateProvince = campground.Element("stateprovince").Value,
					CampgroundImage = "/content/campgroundimages/" + Convert.ToInt32(campground.Element("id").Value).ToString("D5") + "/" + campground.Element("campgroundimage").Value,
				};

			var campgroundsList = campgrounds.ToList();
			// Names are compared with string.CompareTo, which is culture-sensitive. A null Name
			// here would throw.
			campgroundsList.Sort((c1, c2) => c1.Name.CompareTo(c2.Name));
			return campgroundsList;
		}

		/// <summary>
		/// State Province Search - constructs a simple list of campground objects based upon an XDocument Result set and search parameter
		/// </summary>
		/// <param name="campgroundsDocument"><see cref="XDocument"/></param>
		/// <param name="stateProvinceCode">search parameter (state province code)</param>
		[Obsolete("Doesn't construct a full campground or one with the correct values.")]
		public static List<Campground> Construct(XDocument campgroundsDocument, string stateProvinceCode)
		{
			// Keeps only campgrounds whose state or province code equals the given code, ignoring
			// case. For example, "on" matches "ON".
			var campgrounds =
				from campground in campgroundsDocument.Elements("campgrounds").Elements("campground")
				where campground.Element("stateprovincecode").Value.ToLower() == stateProvinceCode.ToLower()
				select new Campground
				{
					CampgroundID = Convert.ToInt32(campground.Element("id").Value),
					Latitude = Convert.ToDecimal(campground.Element("latitude").Value, _usNumberFormatProvider),
					Longitude = Convert.ToDecimal(campground.Element("longitude").Value, _usNumberFormatProvider),
					Name = campground.Element("name").Value,
					Alias = campground.Element("alias").Value,
					Address = campground.Element("address").Value,
					City = campground.Element("city").Value,
					StateProvince = campground.Element("stateprovince").Value,
					CampgroundImage = "/content/campgroundimages/" + Convert.ToInt32(campground.Element("id").Value).ToString("D5") + "/" + campground.Element("campgroundimage").Value,
				};

			var campgroundsList = campgrounds.ToList();
			campgroundsList.Sort((c1, c2) => c1.Name.CompareTo(c2.Name));
			return campgroundsList;
		}

		/// <summary>
		/// State Province Search - constructs a simple list of campground objects based upon an XDocument Result set and search parameter
		/// </summary>
		/// <param name="campgroundsDocument"><see cref="XDocument"/></param>
		/// <param name="sKeywords">search parameter (state province code)</param>
		[Obsolete("Doesn't construct a full campground or one with the correct values.")]
		public static List<Campground> ConstructByStateProvinceSearch(XDocument campgroundsDocument, string sKeywords)
		{
			// Matches when the keyword text appears anywhere in either the code or the full state
			// or province name. For example, "new" matches every state whose name contains "new".
			var campgrounds =
				from campground in campgroundsDocument.Elements("campgrounds").Elements("campground")
				where campground.Element("stateprovincecode").Value.ToLower().Contains(sKeywords.ToLower()) ||
				campground.Element("stateprovince").Value.ToLower().Contains(sKeywords.ToLower())
				select new Campground
				{
					CampgroundID = Convert.ToInt32(campground.Element("id").Value),
					Latitude = Convert.ToDecimal(campground.Element("latitude").Value, _usNumberFormatProvider),
					Longitude = Convert.ToDecimal(campground.Element("longitude").Value, _usNumberFormatProvider),
					Name = campground.Element("name").Value,
					Alias = campground.Element("alias").Value,
					Address = campground.Element("address").Value,
					City = campground.Element("city").Value,
					StateProvince = campground.Element("stateprovince").Value,
					CampgroundImage = "/content/campgroundimages/" + Convert.ToInt32(campground.Element("id").Value).ToString("D5") + "/" + campground.Element("campgroundimage").Value,
				};

			var campgroundsList = campgrounds.ToList();
			campgroundsList.Sort((c1, c2) => c1.Name.CompareTo(c2.Name));
			return campgroundsList;
		}

		/// <summary>
		/// Reads one child per amenity from the "amenities" element. A missing child is treated as
		/// empty text, so the two helpers map it to AMENITY_NO or false. MaxAmp, MaxLength and the
		/// pool dates use Convert defaults when absent.
		/// </summary>
		private static Amenities GetCampgroundAmenities(XElement campgroundElement)
		{
			var amenities = new Amenities();
			var element = string.Empty;
			var usDateFormat = new CultureInfo("en-US").DateTimeFormat;

			// Obtain the amenities set from the campground element
			var amenityElement = campgroundElement.Element("amenities");

			// Parse the amenities
			element = amenityElement.Elements("bicyclerentals").Any() ? amenityElement.Element("bicyclerentals").Value.Trim() : string.Empty;
			// GetAmenityValue yields a three-way value, covering charge, free or absent, unlike
			// the boolean IsPresent fields.
			amenities.BicycleRentals = GetAmenityValue(element);

			element = amenityElement.Elements("cabletv").Any() ? amenityElement.Element("cabletv").Value.Trim() : string.Empty;
			amenities.CableTv = GetAmenityValue(element);

			amenities.ElectricTent = IsPresent(amenityElement.Elements("electrictent").Any() ? amenityElement.Element("electrictent").Value.Trim() : string.Empty);

			amenities.EntranceGate = IsPresent(amenityElement.Elements("entrancegate").Any() ? amenityElement.Element("entrancegate").Value.Trim() : string.Empty);

			element = amenityElement.Elements("firewood").Any() ? amenityElement.Element("firewood").Value.Trim() : string.Empty;
			amenities.Firewood = GetAmenityValue(element);

			element = amenityElement.Elements("fishing").Any() ? amenityElement.Element("fishing").Value.Trim() : string.Empty;
			amenities.Fishing = GetAmenityValue(element);

			element = amenityElement.Elements("hottubsauna").Any() ? amenityElement.Element("hottubsauna").Value.Trim() : string.Empty;
			amenities.HotTubSauna = GetAmenityValue(element);

			amenities.KampingKitchen = IsPresent(amenityElement.Elements("kampingkitchen").Any() ? amenityElement.Element("kampingkitchen").Value.Trim() : string.Empty);

			element = amenityElement.Elements("lpgas").Any() ? amenityElement.Element("lpgas").Value.Trim() : string.Empty;
			amenities.LpGas = GetAmenityValue(element);

			// A missing child passes null, and Convert.ToInt32 of a null string returns 0. For
			// example, "30" gives 30, while non-numeric text throws.
			amenities.MaxAmp = Convert.ToInt32(amenityElement.Elements("maxamp").Any() ? amenityElement.Element("maxamp").Value.Trim() : null);
			amenities.MaxLength = Convert.ToInt32(amenityElement.Elements("maxlength").Any() ? amenityElement.Element("maxlength").Value.Trim() : null);

			element = amenityElement.Elements("minigolf").Any() ? amenityElement.Element("minigolf").Value.Trim() : string.Empty;
			amenities.MiniGolf = GetAmenityValue(element);

			amenities.Pavilion = IsPresent(amenityElement.Elements("pavilion").Any() ? amenityElement.Element("pavilion").Value.Trim() : string.Empty);

			amenities.Pool = IsPresent(amenityElement.Elements("pool").Any() ? amenityElement.Element("pool").Value.Trim() : string.Empty);

			// A missing pool date passes null, and Convert.ToDateTime returns DateTime.MinValue.
			// Present text must parse in en-US format or it throws.
			amenities.PoolCloseDate = Convert.ToDateTime(amenityElement.Elements("poolclosedate").Any() ? amenityElement.Element("poolclosedate").Value.Trim() : null, usDateFormat);
			amenities.PoolOpenAllYear = IsPresent(amenityElement.Elements("poolopenallyear").Any() ? amenityElement.Element("poolopenallyear").Value.Trim() : string.Empty);
			amenities.PoolOpenDate = Convert.ToDateTime(amenityElement.Elements("poolopendate").Any() ? amenityElement.Element("poolopendate").Value.Trim() : null, usDateFormat);

			amenities.RvRental = IsPresent(amenityElement.Elements("rvrental").Any() ? amenityElement.Element("rvrental").Value.Trim() : string.Empty);

			element = amenityElement.Elements("snackbarfood").Any() ? amenityElement.Element("snackbarfood").Value.Trim() : string.Empty;
			amenities.SnackbarFood = GetAmenityValue(element);

			element = amenityElement.Elements("telephone").Any() ? amenityElement.Element("telephone").Value.Trim() : string.Empty;
			amenities.Telephone = GetAmenityValue(element);

			element = amenityElement.Elements("toursshuttle").Any() ? amenityElement.Element("toursshuttle").Value.Trim() : string.Empty;
			amenities.ToursShuttle = GetAmenityValue(element);

			element = amenityElement.Elements("wirelessinternet").Any() ? amenityElement.Element("wirelessinternet").Value.Trim() : string.Empty;
			amenities.WirelessInternet = GetAmenityValue(element);

			amenities.DogPark = IsPresent(amenityElement.Elements("dogpark").Any() ? amenityElement.Element("dogpark").Value.Trim() : string.Empty);

			amenities.Items = new List<AmenityItem>();
			// Amenity items are free-form name and description pairs. Both children are required
			// for each amenityitem.
			if (amenityElement.Elements("items").Any())
			{
				foreach (var item in (from el in amenityElement.Element("items").Elements("amenityitem") select el))
				{
					var amenityItem = new AmenityItem();
					amenityItem.Item = item.Element("item").Value.ToString();
					amenityItem.Description = item.Element("description").Value.ToString();
					amenities.Items.Add(amenityItem);
				}
			}

			return amenities;
		}
		#endregion Campground Load

		#region General Util

		/// <summary>
		/// Builds amenities from display names instead of XML. A name must match a case exactly,
		/// such as "Wi-Fi" or "Propane", or it is ignored. Every matched amenity is set to
		/// AMENITY_YES or true, so the charge state is never set. MaxAmp, MaxLength, pool dates and
		/// Items keep their defaults.
		/// </summary>
		public static Amenities GetCampgroundAmenities(List<Amenity> amenitiesList)
		{
			// Create the amenities object
			var amenities = new Amenities();

			// Parse the amenities
			foreach (Amenity amenity in amenitiesList)
			{
				switch (amenity.Name)
				{
					case "Bicycle Rentals":
						amenities.BicycleRentals = Amenities.AMENITY_YES;
						break;

					case "Cable TV":
						amenities.CableTv = Amenities.AMENITY_YES;
						break;

					case "Electric Tent":
						amenities.ElectricTent = true;
						break;

					case "Entrance Gate":
						amenities.EntranceGate = true;
						break;

					case "Firewood":
						amenities.Firewood = Amenities.AMENITY_YES;
						break;

					case "Fishing":
						amenities.Fishing = Amenities.AMENITY_YES;
						break;

					case "Hot Tubs/Sauna":
						amenities.HotTubSauna = Amenities.AMENITY_YES;
						break;

					case "Kamping Kitchen":
						amenities.KampingKitchen = true;
						break;

					case "Propane":
						amenities.LpGas = Amenities.AMENITY_YES;
						break;

					case "Mini Golf":
						amenities.MiniGolf = Amenities.AMENITY_YES;
						break;

					case "Pavilion":
						amenities.Pavilion = true;
						break;

					case "Pool":
						amenities.Pool = true;
						break;

					case "RV Rental":
						amenities.RvRental = true;
						break;

					case "Snackbar Food":
						amenities.SnackbarFood = Amenities.AMENITY_YES;
						break;

					case "Telephone":
						amenities.Telephone = Amenities.AMENITY_YES;
						break;

					case "Tours Shuttle":
						amenities.ToursShuttle = Amenities.AMENITY_YES;
						break;

					case "Wi-Fi":
						amenities.WirelessInternet = Amenities.AMENITY_YES;
						break;

					case "Dogpark":
						amenities.DogPark = true;
						break;
				}
			}

			return amenities;
		}

		/// <summary>
		/// Despite the name, this returns true only when every space-separated keyword is a
		/// case-sensitive substring of searchValue. For example, "lake view" against "lakeview
		/// park" is true. A double space yields an empty keyword, which always matches.
		/// </summary>
		public static bool ContainsAny(string searchValue, string keywords)
		{
			var keywordList = keywords.Split(' ');
			foreach (var keyword in keywordList)
			{
				if (!searchValue.Contains(keyword))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// True for "charge", "nocharge" or "yes" in any case. Anything else, including an empty
		/// string, is false.
		/// </summary>
		private static bool IsPresent(string inputValue)
		{
			return IsCharge(inputValue) || inputValue.ToLower() == "nocharge" || inputValue.ToLower() == "yes";
		}

		/// <summary>
		/// Starts at AMENITY_NO. "charge" gives AMENITY_CHARGE, and "nocharge" or "yes" give
		/// AMENITY_YES, all ignoring case. Any other text stays AMENITY_NO.
		/// </summary>
		private static int GetAmenityValue(string inputValue)
		{
			int amenityValue = Amenities.AMENITY_NO;

			if (inputValue.ToLower() == "charge") { amenityValue = Amenities.AMENITY_CHARGE; }
			if (inputValue.ToLower() == "nocharge" || inputValue.ToLower() == "yes") { amenityValue = Amenities.AMENITY_YES; }

			return amenityValue;
		}

		/// <summary>
		/// Used by IsPresent so that a paid amenity still counts as present.
		/// </summary>
		private static bool IsCharge(string inputValue)
		{
			return inputValue.ToLower() == "charge";
		}
		#endregion General Util
	}
}
