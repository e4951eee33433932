/*
 * Loads campground data from XML files whose locations the content profile gives. An index file
 * builds a static lookup keyed by campground ID that all instances share, and a detail file per
 * campground supplies full campgrounds, activities, events, photos and other sections, reread on
 * every call. Lookups get rating averages and counts from a review-summaries file, favourite flags
 * from the user's preferences, and distances from a Haversine helper. The index is read once and
 * kept until ClearCampgroundCache drops it, and the enrichment steps write onto those cached
 * objects, so their flags and distances carry the latest call's values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models.Factories;
using Renvedor.MobileApplicationV3.ViewModels;

namespace Renvedor.MobileApplicationV3.Models
{
    public class CampgroundsBLL
    {
        private ContentProfile _contentProfile;
        /// <summary>
        /// Index of campground lookups shared by every instance; null before the first
        /// BuildCampgroundsAsync and again after ClearCampgroundCache, which makes the next lookup
        /// call read the index file again.
        /// </summary>
        private static Dictionary<int, Campground> Campgrounds = null;

        public CampgroundsBLL(ContentProfile contentProfile)
        {
            _contentProfile = contentProfile;
        }

        public static void ClearCampgroundCache()
        {
            Campgrounds = null;
        }

        public static string GetContentPath(string websiteUrl, string campgroundAlias)
        {
            return "/content/campgrounds/" + campgroundAlias + "/";
        }

        public async Task<List<Campground>> GetCampgroundsAsync(bool withMedia = false)
        {
            // Lists the cached lookups in a new list, but the campground objects in it are the
            // cached ones, so setting favourites and distances on them also changes the cache.
            var campgrounds = (await BuildCampgroundsAsync().ConfigureAwait(false)).Values.ToList();
            await PopulateFavoritesAsync(campgrounds).ConfigureAwait(false);
            await PopulateCurrentDistancesAsync(campgrounds).ConfigureAwait(false);
            return campgrounds;
        }

        public async Task<Campground> GetCampgroundAsync(int campgroundId, bool withMedia = true)
        {
            // The detail file is named by the ID zero-padded to five digits, e.g. ID 42 gives
            // 00042.xml.
            var file = Path.Combine(_contentProfile.CampgroundXmlLocation, campgroundId.ToString("D5") + ".xml");
            // Returns null unless the ID is in the index and its detail file exists, even for the
            // media-free result, which does not read that file.
            if (!(await BuildCampgroundsAsync().ConfigureAwait(false)).TryGetValue(campgroundId, out var lookupCampground) || !File.Exists(file))
            {
                return null;
            }

            // Without media the cached lookup itself is returned with only its favourite flag
            // refreshed; its distance keeps whatever an earlier call set.
            if (!withMedia)
            {
                await PopulateFavoritesAsync(new List<Campground> { lookupCampground }).ConfigureAwait(false);
                return lookupCampground;
            }

            // With media a full campground is built fresh from its detail file, given ratings from
            // the review summaries and a favourite flag; any failure while loading or building
            // gives null.
            try
            {
                var campground = await CampgroundFactory.Construct(XDocument.Load(file).Root).ConfigureAwait(false);
                var campgrounds = new List<Campground> { campground };
                PopulateReviews(campgrounds);

                await PopulateFavoritesAsync(campgrounds).ConfigureAwait(false);
                return campground;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<Campground> GetCampgroundAsync(string campgroundAlias)
        {
            // Lookup aliases are compared with the lowercased argument, so a stored alias with
            // capitals never matches; a match is then reloaded with media through the ID overload.
            var campground = (await BuildCampgroundsAsync().ConfigureAwait(false)).Values.FirstOrDefault(c => c.Alias == campgroundAlias?.ToLower());
            return campground == null ? null : await GetCampgroundAsync(campground.CampgroundID).ConfigureAwait(false);
        }

        public async Task<List<Campground>> GetFavoriteCampgrounds(DeviceProfile deviceProfile, ContentProfile contentProfile)
        {
            var campgrounds = new List<Campground>();
            // Loads each saved favourite through the media-free overload, which also sets
            // IsFavorite; favourites missing from the index or without a detail file are dropped.
            foreach (var favorite in await RenvedorApp.Current.Preferences.GetFavoriteCampgroundsAsync().ConfigureAwait(false))
            {
                var campground = await GetCampgroundAsync(favorite.CampgroundID, false).ConfigureAwait(false);
                if (campground != null)
                {
                    campgrounds.Add(campground);
                }
            }

            await PopulateCurrentDistancesAsync(campgrounds).ConfigureAwait(false);

            return campgrounds;
        }

        public async Task<List<CampgroundListItemViewModel>> GetNearbyCampgroundsViewModelAsync(Position position)
        {
            // Distances here are measured from the given position, overwriting the
            // DistanceFromCurrentLocation that GetCampgroundsAsync set from the preferred
            // location.
            var distanceType = await RenvedorApp.Current.Preferences.DistanceType().ConfigureAwait(false);
            var campgrounds = await GetCampgroundsAsync().ConfigureAwait(false);
            var haversine = new Haversine();
            // Coordinates convert with the en-US number format, so a text value such as "44.25"
            // reads as 44.25 whatever the device culture.
            var formatProvider = new CultureInfo("en-US").NumberFormat;

            foreach (var campground in campgrounds)
            {
                campground.DistanceFromCurrentLocation = haversine.Distance(position, new Position(Convert.ToDouble(campground.Latitude, formatProvider), Convert.ToDouble(campground.Longitude, formatProvider)), distanceType);
            }

            // Keeps campgrounds at most 250 of the preferred distance unit away, inclusive; the
            // app-wide filter, when set, may then replace the list through its ref argument.
            var nearbyCampgrounds = campgrounds.Where(x => x.DistanceFromCurrentLocation <= 250).ToList();
            if (RenvedorApp.Current.CampgroundFilter != null)
            {
                new CampgroundFilterBLL().FilterCampgrounds(ref nearbyCampgrounds, RenvedorApp.Current.CampgroundFilter);
            }

            return nearbyCampgrounds.Select(x => CampgroundListItemViewModelFactory.Construct(x, PhotoHelper.GetPhotoRequestMaxWidth(), distanceType)).ToList();
        }

        /// <summary>
        /// Sets DistanceFromReferenceLocation on each campground; with ordering, the caller's
        /// variable gets a new list sorted nearest first, while the list passed in keeps its order.
        /// </summary>
        public void PopulateNearbyReferenceStatus(ref List<Campground> campgrounds, Position referencePosition, DistanceType distanceType, bool orderByDistance)
        {
            var haversine = new Haversine();
            var formatProvider = new CultureInfo("en-US").NumberFormat;

            foreach (var campground in campgrounds)
            {
                campground.DistanceFromReferenceLocation = haversine.Distance(referencePosition, new Position(Convert.ToDouble(campground.Latitude, formatProvider), Convert.ToDouble(campground.Longitude, formatProvider)), distanceType);
            }

            if (orderByDistance)
            {
                campgrounds = campgrounds.OrderBy(x => x.DistanceFromReferenceLocation).ToList();
            }
        }

        /// <summary>
        /// Reads the activities section of the campground's detail file; an absent file gives an
        /// empty list.
        /// </summary>
        public List<Activity> GetCampgroundActivities(int campgroundId)
        {
            var activities = new List<Activity>();
            var campgroundElement = GetCampgroundElement(campgroundId);
            if (campgroundElement == null)
            {
                return activities;
            }

            // The alias feeds both the description cleanup and the photo path; without a
            // generalinfo alias it is null.
            var alias = campgroundElement.Element("generalinfo")?.Element("alias")?.Value.Trim();
            foreach (var item in campgroundElement.Elements("activities").Elements("item"))
            {
                // Missing child elements leave null fields; a category that is missing or does not
                // parse as the enum falls back to NotSelected.
                var activity = new Activity
                {
                    ActivityID = item.Element("id")?.Value.Trim(),
                    Title = item.Element("title")?.Value.Trim(),
                    Description = Utilities.CleanDocuments(item.Element("description")?.Value.Trim(), alias),
                    Category = Enum.TryParse(item.Element("category")?.Value, out Activity.CategoryTypes category) ? category : Activity.CategoryTypes.NotSelected
                };

                if (!string.IsNullOrEmpty(item.Element("photo")?.Value))
                {
                    // Only the photo's file name is kept, e.g. alias "pine" and photo
                    // "images/kayak.jpg" give "/content/campgrounds/pine/activities/kayak.jpg".
                    activity.Photo = GetContentPath(null, alias) + "activities/" + Path.GetFileName(item.Element("photo").Value.Trim());
                }

                // Every child of the links elements is taken, whatever its element name.
                foreach (var link in item.Elements("links").Elements())
                {
                    activity.Links.Add(new Link { Text = link.Element("text")?.Value, Url = link.Element("url")?.Value });
                }

                foreach (var address in item.Elements("addresses").Elements())
                {
                    // Coordinates parse with the invariant culture; a missing or malformed value
                    // leaves 0.
                    decimal.TryParse(address.Element("latitude")?.Value, NumberStyles.Number, CultureInfo.InvariantCulture, out var latitude);
                    decimal.TryParse(address.Element("longitude")?.Value, NumberStyles.Number, CultureInfo.InvariantCulture, out var longitude);
                    activity.Addresses.Add(new Address
                    {
                        Address1 = address.Element("address1")?.Value,
                        Address2 = address.Element("address2")?.Value,
                        City = address.Element("city")?.Value,
                        StateProvinceCode = address.Element("stateprovincecode")?.Value,
                        PostalCode = address.Element("postalcode")?.Value,
                        PhoneNumber = address.Element("phonenumber")?.Value,
                        Latitude = latitude,
                        Longitude = longitude
                    });
                }

                activities.Add(activity);
            }

            return activities;
        }

        public List<Attraction> GetCampgroundAttractions(int campgroundId)
        {
            // Like each section getter below, this rereads and parses the detail file on every
            // call; nothing is cached.
            var campgroundElement = GetCampgroundElement(campgroundId);
            return campgroundElement == null ? new List<Attraction>() : AttractionFactory.Construct(campgroundElement);
        }

        public List<Event> GetCampgroundEvents(int campgroundId)
        {
            var campgroundElement = GetCampgroundElement(campgroundId);
            return campgroundElement == null ? new List<Event>() : EventFactory.Construct(campgroundElement);
        }

        public List<Event> GetCampgroundEvents(int campgroundId, Event.CategoryTypes category)
        {
            // Filters the full event list, so an unknown campground gives an empty list.
            return GetCampgroundEvents(campgroundId).Where(x => x.Category == category).ToList();
        }

        public List<GeneralInformationItem> GetCampgroundGeneralInformationItems(int campgroundId)
        {
            var campgroundElement = GetCampgroundElement(campgroundId);
            return campgroundElement == null ? new List<GeneralInformationItem>() : GeneralInformationItemFactory.Construct(campgroundElement);
        }

        public Group GetCampgroundGroup(int campgroundId)
        {
            var campgroundElement = GetCampgroundElement(campgroundId);
            return campgroundElement == null ? null : GroupFactory.Construct(campgroundElement);
        }

        public List<HotDeal> GetCampgroundHotDeals(int campgroundId)
        {
            var campgroundElement = GetCampgroundElement(campgroundId);
            return campgroundElement == null ? new List<HotDeal>() : HotDealFactory.Construct(campgroundElement);
        }

        public List<IntroSummary> GetCampgroundIntroSummary(int campgroundId)
        {
            var campgroundElement = GetCampgroundElement(campgroundId);
            return campgroundElement == null ? new List<IntroSummary>() : IntroSummaryFactory.Construct(campgroundElement);
        }

        public IntroSummary GetCampgroundIntroSummary(int campgroundId, IntroSummary.SummaryTypes summaryType)
        {
            // First summary of the given type, or null when there is none or the file is absent.
            return GetCampgroundIntroSummary(campgroundId).FirstOrDefault(x => x.SummaryType == summaryType);
        }

        public List<PhotoAlbum> GetCampgroundPhotoAlbums(int campgroundId)
        {
            var campgroundElement = GetCampgroundElement(campgroundId);
            return campgroundElement == null ? new List<PhotoAlbum>() : PhotoAlbumFactory.Construct(campgroundElement);
        }

        public List<Photo> GetCampgroundPhotosByPhotoAlbum(int campgroundId, string photoAlbumId)
        {
            var campgroundElement = GetCampgroundElement(campgroundId);
            if (campgroundElement == null)
            {
                return new List<Photo>();
            }

            return PhotoAlbumFactory.GetPhotosByPhotoAlbum(campgroundElement, photoAlbumId);
        }

        private XElement GetCampgroundElement(int campgroundId)
        {
            var file = Path.Combine(_contentProfile.CampgroundXmlLocation, campgroundId.ToString("D5") + ".xml");
            // Null when the detail file is absent; a malformed file throws from XDocument.Load,
            // since nothing here catches.
            return File.Exists(file) ? XDocument.Load(file).Root : null;
        }

        private async Task<Dictionary<int, Campground>> BuildCampgroundsAsync()
        {
            // After the first call every instance gets the same dictionary until the cache is
            // cleared.
            if (Campgrounds == null)
            {
                var campgrounds = new Dictionary<int, Campground>();
                // A missing index file still caches an empty dictionary, so lookups stay empty
                // until ClearCampgroundCache runs.
                if (File.Exists(_contentProfile.CampgroundsXmlLocation))
                {
                    // The parse runs on a thread-pool task, away from the caller's thread.
                    var document = await Task.Run(() => XDocument.Load(_contentProfile.CampgroundsXmlLocation)).ConfigureAwait(false);
                    foreach (var campgroundElement in document.Elements("campgrounds").Elements("campground"))
                    {
                        var campground = CampgroundLookupFactory.Construct(campgroundElement);
                        if (campground != null)
                        {
                            // Entries the factory rejects are skipped, and a repeated ID keeps the
                            // last entry read.
                            campgrounds[campground.CampgroundID] = campground;
                        }
                    }

                    // Ratings are copied onto the lookups once, when the index is built.
                    PopulateReviews(campgrounds.Values.ToList());
                }

                Campgrounds = campgrounds;
            }

            return Campgrounds;
        }

        /// <summary>
        /// Copies average rating and count from the review-summaries file onto matching
        /// campgrounds; without that file or a matching entry, the values are left as they are.
        /// </summary>
        private void PopulateReviews(List<Campground> campgrounds)
        {
            if (!File.Exists(_contentProfile.CampgroundReviewSummariesXmlLocation))
            {
                return;
            }

            var reviewSummaryFactory = new ReviewSummaryFactory();
            // Rejected entries are dropped, and a repeated campground ID keeps its first entry, so
            // ToDictionary sees unique keys.
            var reviewSummaries = XDocument.Load(_contentProfile.CampgroundReviewSummariesXmlLocation).Root.Elements("campground")
                .Select(x => reviewSummaryFactory.Construct(x))
                .Where(x => x != null)
                .GroupBy(x => x.CampgroundID)
                .ToDictionary(x => x.Key, x => x.First());

            foreach (var campground in campgrounds)
            {
                if (reviewSummaries.TryGetValue(campground.CampgroundID, out var reviewSummary))
                {
                    campground.RatingsAverage = reviewSummary.AverageRating;
                    campground.RatingsCount = reviewSummary.RatingsCount;
                }
            }
        }

        // As Preferences.GetFavoriteCampgroundsAsync: the distance from the nearby location, or from the default centre.
        private async Task PopulateCurrentDistancesAsync(List<Campground> campgrounds)
        {
            // Without preferences, distances keep whatever values they already had.
            if (!_contentProfile.IsPreferencesAvailable)
            {
                return;
            }

            var position = await RenvedorApp.Current.Preferences.LocationNearbyLatLong().ConfigureAwait(false);
            // Either coordinate being zero, e.g. (0, -98.1), counts as no saved location.
            if (position.Latitude == 0 || position.Longitude == 0)
            {
                position = new Position(39.833333, -98.583333, 0);
            }

            var distanceType = await RenvedorApp.Current.Preferences.DistanceType().ConfigureAwait(false);
            var haversine = new Haversine();
            var formatProvider = new CultureInfo("en-US").NumberFormat;
            foreach (var campground in campgrounds)
            {
                campground.DistanceFromCurrentLocation = haversine.Distance(position, new Position(Convert.ToDouble(campground.Latitude, formatProvider), Convert.ToDouble(campground.Longitude, formatProvider)), distanceType);
            }
        }

        /// <summary>
        /// Marks each campground by whether its ID is among the saved favourites; nothing changes
        /// when preferences are unavailable.
        /// </summary>
        private async Task PopulateFavoritesAsync(List<Campground> campgrounds)
        {
            if (!_contentProfile.IsPreferencesAvailable)
            {
                return;
            }

            var favorites = await RenvedorApp.Current.Preferences.GetFavoriteCampgroundsAsync().ConfigureAwait(false);
            foreach (var campground in campgrounds)
            {
                campground.IsFavorite = favorites.Exists(f => f.CampgroundID == campground.CampgroundID);
            }
        }
    }
}
