/*
 * Marks each campground as matching or not matching a user's filter, then reorders lists so
 * matches come first. Every path funnels into the private static IsFilterCampground, which runs
 * accommodation, amenity, segmentation, open-all-year, open-now and date-range tests and stores
 * nothing itself. Callers write its result into each Campground's IsFilterMatch. FilterSearch
 * applies a CampgroundFilter to a SearchResult's flat list and to each location's list, looking up
 * campgrounds already evaluated by CampgroundID instead of re-testing them. FilterCampgrounds
 * handles a single list passed by ref and also sorts by distance, while the static Get methods
 * supply the options a filter is built from.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renvedor.MobileApplicationV3.Models
{
    public class CampgroundFilterBLL
    {
        public CampgroundFilterBLL()
        {
        }

        /// <summary>
        /// Does nothing unless searchResults is non-null and the filter's Amenities and
        /// Accommodations are non-null. campgroundFilter itself must not be null, because its
        /// properties are read before any check. Once the method runs, SearchLocationList and each
        /// location's Campgrounds must be non-null, since they are enumerated without checks.
        /// </summary>
        public void FilterSearch(SearchResult searchResults, CampgroundFilter campgroundFilter)
        {
            List<Campground> masterList = null;
            if (searchResults != null && campgroundFilter.Amenities != null && campgroundFilter.Accommodations != null)
            {
                if (searchResults.Campgrounds != null)
                {
                    // masterList acts as a cache of evaluated campgrounds, searched with Find by
                    // CampgroundID. Distinct drops repeated entries, judged by Campground's
                    // equality, before they are evaluated.
                    masterList = searchResults.Campgrounds.Distinct().ToList();

                    foreach (var campground in masterList)
                    {
                        campground.IsFilterMatch = IsFilterCampground(campground, campgroundFilter);
                    }

                    // Copies each cached result onto the entries of the original list, so entries
                    // that Distinct set aside still get a value.
                    foreach (var campground in searchResults.Campgrounds)
                    {
                        Campground itemMatch = masterList.Find(c => c.CampgroundID == campground.CampgroundID);
                        if (itemMatch != null)
                        {
                            campground.IsFilterMatch = itemMatch.IsFilterMatch;
                        }
                    }

                    // Key 0 for a true match and 1 for false or null. OrderBy is stable, so
                    // matches move to the front and each group keeps its earlier order. For
                    // example, [A no, B yes, C null, D yes] becomes [B, D, A, C].
                    searchResults.Campgrounds = searchResults.Campgrounds.OrderBy(e => (!e.IsFilterMatch.HasValue || !e.IsFilterMatch.Value) ? 1 : 0).ToList();
                }

                // Location lists reuse the flat list's results by CampgroundID. A campground found
                // only under a location is evaluated and added to masterList, so a later location
                // holding the same ID copies that result.
                if (masterList != null && masterList.Count > 0)
                {
                    foreach (var location in searchResults.SearchLocationList)
                    {
                        foreach (var campground in location.Campgrounds)
                        {
                            Campground itemMatch = masterList.Find(c => c.CampgroundID == campground.CampgroundID);
                            if (itemMatch != null)
                            {
                                campground.IsFilterMatch = itemMatch.IsFilterMatch;
                            }
                            else
                            {
                                campground.IsFilterMatch = IsFilterCampground(campground, campgroundFilter);
                                masterList.Add(campground);
                            }
                        }

                        location.Campgrounds = location.Campgrounds.OrderBy(e => (!e.IsFilterMatch.HasValue || !e.IsFilterMatch.Value) ? 1 : 0).ToList();
                    }
                }
                else
                {
                    // Reached when the flat list was null or empty. A fresh cache lets the same
                    // per-location lookup run, filled only from the location entries.
                    masterList = new List<Campground>();
                    foreach (var location in searchResults.SearchLocationList)
                    {
                        foreach (var campground in location.Campgrounds)
                        {
                            Campground itemMatch = masterList.Find(c => c.CampgroundID == campground.CampgroundID);
                            if (itemMatch != null)
                            {
                                campground.IsFilterMatch = itemMatch.IsFilterMatch;
                            }
                            else
                            {
                                campground.IsFilterMatch = IsFilterCampground(campground, campgroundFilter);
                                masterList.Add(campground);
                            }
                        }

                        location.Campgrounds = location.Campgrounds.OrderBy(e => (!e.IsFilterMatch.HasValue || !e.IsFilterMatch.Value) ? 1 : 0).ToList();
                    }
                }
            }
        }

        /// <summary>
        /// Acts only on a non-null, non-empty list; otherwise the caller's list is left untouched.
        /// A null filter is replaced by empty criteria, false flags and the 1900-01-01 sentinel
        /// dates, which make every campground a match. The list then ends up ordered purely by
        /// distance.
        /// </summary>
        public void FilterCampgrounds(ref List<Campground> campgroundsList, CampgroundFilter campgroundFilter)
        {
            if (campgroundsList?.Count > 0)
            {
                List<Amenity> amenitiesList = null;
                List<Accommodation> accommodationsList = null;
                List<Campground.SegmentationTypes> segmentationsList = null;

                if (campgroundFilter != null)
                {
                    amenitiesList = campgroundFilter.Amenities;
                    accommodationsList = campgroundFilter.Accommodations;
                    segmentationsList = campgroundFilter.Segmentations;

                    FilterCampgrounds(ref campgroundsList, amenitiesList, accommodationsList, segmentationsList,
                        campgroundFilter.OpenNow,
                        campgroundFilter.OpenAllYear,
                        campgroundFilter.StartDate,
                        campgroundFilter.EndDate);
                }
                else
                {
                    DateTime dateTime1900 = new DateTime(1900, 1, 1, 0, 0, 0);
                    FilterCampgrounds(ref campgroundsList, new List<Amenity>(), new List<Accommodation>(), new List<Campground.SegmentationTypes>(),
                        false,
                        false,
                        dateTime1900,
                        dateTime1900);
                }
            }
        }

        /// <summary>
        /// Writes IsFilterMatch on every campground, then replaces the caller's list through ref
        /// with a new one. Matches come first, because true sorts above false in descending order
        /// and null counts as false. Within each group, campgrounds are ordered nearest first by
        /// DistanceFromReferenceLocation. The list must be non-null here.
        /// </summary>
        public void FilterCampgrounds(ref List<Campground> campgroundsList,
            List<Amenity> amenitiesList,
            List<Accommodation> accommodationsList,
            List<Campground.SegmentationTypes> segmentationsList,
            bool OpenNow,
            bool OpenAllYear,
            DateTime seasonDateStart,
            DateTime seasonDateEnd)
        {
            foreach (var campground in campgroundsList)
            {
                campground.IsFilterMatch = IsFilterCampground(campground, amenitiesList, accommodationsList, segmentationsList, OpenNow, OpenAllYear, seasonDateStart, seasonDateEnd);
            }

            campgroundsList = campgroundsList.OrderByDescending(c => c.IsFilterMatch.HasValue && c.IsFilterMatch.Value).ThenBy(c => c.DistanceFromReferenceLocation).ToList();
        }

        /// <summary>
        /// Unlike FilterCampgrounds, a null filter here yields false rather than a match.
        /// </summary>
        public bool IsFilterCampground(Campground campground, CampgroundFilter campgroundFilter)
        {
            if (campgroundFilter != null)
            {
                List<Amenity> amenitiesList = campgroundFilter.Amenities;
                List<Accommodation> accommodationsList = campgroundFilter.Accommodations;
                List<Campground.SegmentationTypes> segmentationsList = campgroundFilter.Segmentations;

                return IsFilterCampground(campground, amenitiesList, accommodationsList, segmentationsList,
                    campgroundFilter.OpenNow,
                    campgroundFilter.OpenAllYear,
                    campgroundFilter.StartDate,
                    campgroundFilter.EndDate);
            }
            return false;
        }

        /// <summary>
        /// Returns false at the first failed test. Each test is skipped when its criterion is
        /// empty, off or at the sentinel, so a blank filter matches everything.
        /// </summary>
        static bool IsFilterCampground(Campground campground,
            List<Amenity> amenitiesList,
            List<Accommodation> accommodationsList,
            List<Campground.SegmentationTypes> segmentationsList,
            bool OpenNow,
            bool OpenAllYear,
            DateTime seasonDatesStartDate,
            DateTime seasonDatesEndDate)
        {
            bool match = true;

            // Every chosen accommodation must appear by Name in the campground's list, so choosing
            // several narrows the result. A campground whose AccommodationsList is null passes
            // this test.
            if ((campground.AccommodationsList != null && accommodationsList != null && accommodationsList.Count > 0))
            {
                foreach (var accommodation in accommodationsList)
                {
                    if (!campground.AccommodationsList.Contains(accommodation.Name))
                    {
                        return false;
                    }
                }
            }
            if ((campground.AmenitiesList != null && amenitiesList != null && amenitiesList.Count > 0))
            {
                foreach (var amenity in amenitiesList)
                {
                    // A campground with a null or empty AmenitiesList passes every amenity
                    // requirement, because the missing-amenity check needs at least one listed
                    // amenity. For example, filter [Pool, Wi-Fi] against [Pool] fails on Wi-Fi,
                    // but against an empty list it passes.
                    if (campground.AmenitiesList.Count > 0 && !campground.AmenitiesList.Contains(amenity.Name))
                    {
                        // The KampK9® option is also satisfied by a campground that lists
                        // "Dogpark" instead.
                        if (amenity.Name.Equals("KampK9®") && campground.AmenitiesList.Contains("Dogpark"))
                        {
                            //skip on due to bad name
                            match = true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }
            // A null or empty segmentation list accepts any segmentation; otherwise the
            // campground's value must be one of those chosen.
            if ((segmentationsList != null && segmentationsList.Count > 0) && !segmentationsList.Contains(campground.Segmentation))
            {
                return false;
            }

            // A campground with no Season passes the all-year requirement.
            if (OpenAllYear && campground.Season != null && !campground.Season.OpenAllYear)
            {
                return false;
            }

            var seasonDates = campground.Season?.SeasonDates;
            // DateTime.Now must fall within at least one season range, inclusive at both ends. A
            // campground with no season dates is not excluded by this test.
            if (OpenNow && seasonDates != null && seasonDates.Count > 0)
            {
                bool openNow = false;
                foreach (var seasonDate in seasonDates)
                {
                    if (DateTime.Now >= seasonDate.OpenDate && DateTime.Now <= seasonDate.CloseDate)
                    {
                        openNow = true;
                    }
                }
                if (!openNow)
                {
                    return false;
                }
            }

            DateTime dateTime1990 = new DateTime(1900, 1, 1, 0, 0, 0);
            // 1900-01-01 is the sentinel for "no date range". Both ends must differ from it for
            // the test to run, so setting only one date disables it.
            if (seasonDatesStartDate != dateTime1990 && seasonDatesEndDate != dateTime1990)
            {
                bool filterDateMatch = false;

                if (campground.Season != null)
                {
                    // A year-round season covers any requested range without checking dates.
                    filterDateMatch = campground.Season.OpenAllYear ? true : false;
                }

                if (seasonDates != null && seasonDates.Count > 0 && !filterDateMatch)
                {
                    foreach (var seasonDate in seasonDates)
                    {
                        // A single season range must cover the whole request; ranges are not
                        // combined. With one range from day 10 to day 20 and another from day 21
                        // onward, a request for days 12–15 matches, but days 18–22 does not.
                        if (seasonDate.OpenDate <= seasonDatesStartDate && seasonDate.CloseDate >= seasonDatesEndDate)
                        {
                            filterDateMatch = true;
                        }
                    }
                }

                // Earlier failures have already returned, so the date result alone decides here. A
                // campground with neither a Season nor season dates fails whenever a date range is
                // set.
                match = filterDateMatch;
            }

            return match;
        }

        /// <summary>
        /// Builds a new list on each call, so callers get their own copy. The names must equal the
        /// strings in a campground's AmenitiesList to match, and ChargeType plays no part in
        /// matching.
        /// </summary>
        public static List<Amenity> GetAvailableAmenities()
        {
            return new List<Amenity>
            {
                new Amenity { Name = "Wi-Fi", ChargeType = Amenity.ChargeTypes.NoCharge },
                new Amenity { Name = "Cable TV",ChargeType = Amenity.ChargeTypes.NoCharge },
                new Amenity { Name = "Pool",  ChargeType = Amenity.ChargeTypes.NoCharge },
                new Amenity { Name = "Propane", ChargeType = Amenity.ChargeTypes.NoCharge },
                new Amenity { Name = "Firewood", ChargeType = Amenity.ChargeTypes.NoCharge },
                new Amenity { Name = "Snack Bar/Food Service", ChargeType = Amenity.ChargeTypes.NoCharge },
                new Amenity { Name = "Fishing", ChargeType = Amenity.ChargeTypes.NoCharge },
                new Amenity { Name = "Mini Golf", ChargeType = Amenity.ChargeTypes.NoCharge },
                new Amenity { Name = "Kamping Kitchen", ChargeType = Amenity.ChargeTypes.NoCharge },
                new Amenity { Name = "Bicycle Rentals", ChargeType = Amenity.ChargeTypes.NoCharge },
                new Amenity { Name = "Hot Tubs/Sauna", ChargeType = Amenity.ChargeTypes.NoCharge },
                new Amenity { Name = "Pavilion", ChargeType = Amenity.ChargeTypes.NoCharge },
                new Amenity {Name = "KampK9®", ChargeType = Amenity.ChargeTypes.NoCharge},
            };
        }

        /// <summary>
        /// Only Name takes part in matching; Code is carried along but not read in this class.
        /// </summary>
        public static List<Accommodation> GetAvailableAccommodations()
        {
            return new List<Accommodation>
            {
                new Accommodation { Name = "RV Site", Code = "R"},
                new Accommodation { Name = "Cabins & Lodging", Code =  "K"},
                new Accommodation {Name = "Tent Site", Code = "T"},
            };
        }

        /// <summary>
        /// Returns a new list of the four segmentation values a filter can choose from.
        /// </summary>
        public static List<Campground.SegmentationTypes> GetAvailableSegmentations()
        {
            return new List<Campground.SegmentationTypes>
            {
                Campground.SegmentationTypes.Holiday,
                Campground.SegmentationTypes.Journey,
                Campground.SegmentationTypes.Resort,
                Campground.SegmentationTypes.Standard,
            };
        }
    }
}
