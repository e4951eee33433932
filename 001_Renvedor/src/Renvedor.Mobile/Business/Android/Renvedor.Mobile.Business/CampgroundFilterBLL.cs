/*
 * Marks each campground as matching or not matching a set of chosen amenities and accommodation
 * types, then reorders the lists so matches come first without dropping any entry. FilterSearch
 * applies this to a SearchResult's flat campground list and to every location group, while the
 * FilterCampgrounds overloads apply it to one list in place. All paths decide matches through
 * IsFilterCampground, which requires every chosen name to appear in the campground's own filter
 * data. GetAvailableAmenities and GetAvailableAccomodations supply the fixed choices whose names
 * that test compares against.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renvedor.Mobile.Models;

namespace Renvedor.Mobile.Business
{
	public class CampgroundFilterBLL
	{
		/// <summary>
		/// The profile is kept so that FilterCampgrounds can build a PreferencesBLL from it. The
		/// XML location is copied from the profile when the object is constructed.
		/// </summary>
		ContentProfile _cpProfile;
		public string _sCampgroundsXmlLocation;

		public CampgroundFilterBLL(ContentProfile cpProfile)
		{
			_cpProfile = cpProfile;
			_sCampgroundsXmlLocation = _cpProfile.CampgroundsXmlLocation;
		}
		/// <summary>
		/// The factory is asked for a profile once, here, and that profile is reused for the
		/// object's whole lifetime.
		/// </summary>
		public CampgroundFilterBLL(IContentProfileFactory cpProfileFactory)
		{
			_cpProfile = cpProfileFactory.Construct();
			_sCampgroundsXmlLocation = _cpProfile.CampgroundsXmlLocation;
		}

		/// <summary>
		/// Changes srResults in place by setting IsFilterMatch and reordering lists. It does
		/// nothing unless all three arguments are non-null.
		/// </summary>
		public void FilterSearch(SearchResult srResults, List<Amenity> lAmenities, List<Accomodation> lAccomodations)
		{
            List<Campground> lFilterCampgrounds = null;
			if (srResults != null && lAmenities != null && lAccomodations != null)
			{
                if(srResults.Campgrounds != null)
                {
                    // Builds a working list from the distinct entries. Each entry is tested once,
                    // and the list is then reused as a lookup by CampgroundID for the location
                    // groups.
                    lFilterCampgrounds = srResults.Campgrounds.Distinct().ToList();
                    //Get matched filter campgrounds
                    foreach (Campground cCampground in lFilterCampgrounds)
                    {
                        cCampground.IsFilterMatch = IsFilterCampground(cCampground, lAmenities, lAccomodations);
                    }


                    //Apply filters on Standard Campground List
                    foreach (Campground cCampground in srResults.Campgrounds)
                    {
                        // Copies the result by CampgroundID onto every entry of the original list,
                        // including entries Distinct left out. Afterwards the list is stably
                        // sorted with matches first: [A match, B no, C match] becomes [A, C, B].
                        Campground fCampground = lFilterCampgrounds.Find(c => c.CampgroundID == cCampground.CampgroundID);
                        if(fCampground != null)
                        {
                            cCampground.IsFilterMatch = fCampground.IsFilterMatch;
                        }
                    }

                    //Put the non-matching campgrounds at the end of SearchResults
                    srResults.Campgrounds = srResults.Campgrounds.OrderBy(e => (!e.IsFilterMatch.HasValue || !e.IsFilterMatch.Value) ? 1 : 0).ToList();
                }

                //Create and apply filters on Grouped Campground List
                if (lFilterCampgrounds != null && lFilterCampgrounds.Count > 0)
                {
                    // Location groups are processed even when srResults.Campgrounds is null or
                    // empty; in that case the else branch runs instead of this one.
                    foreach (SearchLocation sl in srResults.SearchLocationList)
                    {
                        foreach (Campground cCampground in sl.Campgrounds)
                        {
                            // The lookup list acts as a cache across all groups. A campground that
                            // appears in several locations, or already appeared in the flat list,
                            // is tested only once and gets the same result everywhere.
                            Campground fCampground = lFilterCampgrounds.Find(c => c.CampgroundID == cCampground.CampgroundID);
                            if (fCampground != null)
                            {
                                cCampground.IsFilterMatch = fCampground.IsFilterMatch;
                            }
                            else
                            {
                                cCampground.IsFilterMatch = IsFilterCampground(cCampground, lAmenities, lAccomodations);
                                // Adding the newly tested campground lets later groups reuse its
                                // result.
                                lFilterCampgrounds.Add(cCampground);
                            }
                        }

                        //Put the non-matching campgrounds at the end of SearchResults
                        sl.Campgrounds = sl.Campgrounds.OrderBy(e => (!e.IsFilterMatch.HasValue || !e.IsFilterMatch.Value) ? 1 : 0).ToList();
                    }
                }
                else{
                    // Starts an empty cache because there is no flat list to seed it from.
                    // Otherwise this works like the branch above.
                    lFilterCampgrounds = new List<Campground>();
                    foreach (SearchLocation sl in srResults.SearchLocationList)
                    {
                        foreach (Campground cCampground in sl.Campgrounds)
                        {
                            Campground fCampground = lFilterCampgrounds.Find(c => c.CampgroundID == cCampground.CampgroundID);
                            if (fCampground != null)
                            {
                                cCampground.IsFilterMatch = fCampground.IsFilterMatch;
                            }
                            else
                            {
                                cCampground.IsFilterMatch = IsFilterCampground(cCampground, lAmenities, lAccomodations);
                                lFilterCampgrounds.Add(cCampground);
                            }
                        }

                        //Put the non-matching campgrounds at the end of SearchResults
                        sl.Campgrounds = sl.Campgrounds.OrderBy(e => (!e.IsFilterMatch.HasValue || !e.IsFilterMatch.Value) ? 1 : 0).ToList();
                    }
                }
            }
		}
        /// <summary>
        /// Looks up a saved filter by ID through PreferencesBLL. If no filter is found, the list is
        /// left unchanged.
        /// </summary>
        public void FilterCampgrounds(List<Campground> lCampgrounds, int iFilterID)
        {
            PreferencesBLL pbPreferncesBLL = new PreferencesBLL(_cpProfile);
            CampgroundFilter cfFilter = pbPreferncesBLL.GetCampgroundFilter(iFilterID);
            if(cfFilter != null)
            {
                List<Amenity> lAmenities = cfFilter.Amenities;
                List<Accomodation> lAccomdations = cfFilter.Accomodations;
                FilterCampgrounds(lCampgrounds, lAmenities, lAccomdations);
            }
        }
        /// <summary>
        /// A null filter leaves the list unchanged.
        /// </summary>
        public void FilterCampgrounds(List<Campground> lCampgrounds, CampgroundFilter cfFilter)
        {
            PreferencesBLL pbPreferncesBLL = new PreferencesBLL(_cpProfile);
            if (cfFilter != null)
            {
                List<Amenity> lAmenities = cfFilter.Amenities;
                List<Accomodation> lAccomdations = cfFilter.Accomodations;
                FilterCampgrounds(lCampgrounds, lAmenities, lAccomdations);
            }
        }
        /// <summary>
        /// Both lists must be non-null, because IsFilterCampground checks their Count or iterates
        /// them.
        /// </summary>
        public void FilterCampgrounds(List<Campground> lCampgrounds, List<Amenity> lAmenities, List<Accomodation> lAccomodations)
        {
            foreach (Campground cCampground in lCampgrounds)
            {
                cCampground.IsFilterMatch = IsFilterCampground(cCampground, lAmenities, lAccomodations);
            }

            //Put the non-matching campgrounds at the end of the list
            List<Campground> lSorted = lCampgrounds.OrderBy(e => (!e.IsFilterMatch.HasValue || !e.IsFilterMatch.Value) ? 1 : 0).ToList();
            // The sorted copy was materialized with ToList before Clear. Without that, the lazy
            // OrderBy would read the list after it had been emptied. Refilling the same instance
            // lets callers holding this list see the new order.
            lCampgrounds.Clear();
            lCampgrounds.AddRange(lSorted);
        }
        /// <summary>
        /// A campground matches only if it has every chosen accommodation and every chosen amenity,
        /// compared by Name. Empty choice lists always match. For example, with choices RV Site and
        /// Pool, a campground whose FilterAmenities lacks Pool returns false.
        /// </summary>
        private static bool IsFilterCampground(Campground cCampground, List<Amenity> lAmenities, List<Accomodation> lAccomodations) {
            bool blIsFilterMatch = true;
            
            // When the campground has no accommodation data, it fails only if at least one
            // accommodation was chosen.
            if (cCampground.FilterAccomodations != null)
            {
                foreach (Models.Accomodation aAccomodation in lAccomodations)
                {
                    if (!cCampground.FilterAccomodations.Contains(aAccomodation.Name))
                    {
                        blIsFilterMatch = false;
                        break;
                    }
                }
            }
            else if ((lAccomodations.Count > 0))
            {
                blIsFilterMatch = false;
            }

            // The amenity check is skipped once the accommodation check has failed.
            if (blIsFilterMatch == true)
            {
                if (cCampground.FilterAmenities != null)
                {
                    foreach (Models.Amenity aAmenity in lAmenities)
                    {
                        if (!cCampground.FilterAmenities.Contains(aAmenity.Name))
                        {
                            blIsFilterMatch = false;
                            break;
                        }
                    }
                }
                else if ((lAmenities.Count > 0))
                {
                    blIsFilterMatch = false;
                }
            }
            return blIsFilterMatch;
        }

        /// <summary>
        /// Returns a new list on every call, so callers may change it. Its twelve entries are all
        /// NoCharge and leave ID at 0.
        /// </summary>
        public static List<Amenity> GetAvailableAmenities()
        {
            List<Amenity> lAmenities = new List<Amenity>();
            lAmenities.Add(new Amenity { Name = "Wi-Fi", ChargeType = Amenity.ChargeTypes.NoCharge });
            lAmenities.Add(new Amenity { Name = "Cable TV", ChargeType = Amenity.ChargeTypes.NoCharge });
            lAmenities.Add(new Amenity { Name = "Pool", ChargeType = Amenity.ChargeTypes.NoCharge });
            lAmenities.Add(new Amenity { Name = "Propane", ChargeType = Amenity.ChargeTypes.NoCharge });
            lAmenities.Add(new Amenity { Name = "Firewood", ChargeType = Amenity.ChargeTypes.NoCharge });
            lAmenities.Add(new Amenity { Name = "Snack Bar/Food Service", ChargeType = Amenity.ChargeTypes.NoCharge });
            lAmenities.Add(new Amenity { Name = "Fishing", ChargeType = Amenity.ChargeTypes.NoCharge });
            lAmenities.Add(new Amenity { Name = "Mini Golf", ChargeType = Amenity.ChargeTypes.NoCharge });
            lAmenities.Add(new Amenity { Name = "Kamping Kitchen", ChargeType = Amenity.ChargeTypes.NoCharge });
            lAmenities.Add(new Amenity { Name = "Bicycle Rentals", ChargeType = Amenity.ChargeTypes.NoCharge });
            lAmenities.Add(new Amenity { Name = "Hot Tubs/Sauna", ChargeType = Amenity.ChargeTypes.NoCharge });
            lAmenities.Add(new Amenity { Name = "Pavilion",ChargeType = Amenity.ChargeTypes.NoCharge });

            return lAmenities;
        }
        /// <summary>
        /// Returns four new entries, each with a name and a one-letter code. SiteCodes is left
        /// null.
        /// </summary>
        public static List<Accomodation> GetAvailableAccomodations()
        {
            List<Accomodation> lAccomodations = new List<Accomodation>();

            lAccomodations.Add(new Accomodation { Name = "RV Site", Code = "R" });
            lAccomodations.Add(new Accomodation { Name = "Cabins & Lodging", Code = "K" });
            lAccomodations.Add(new Accomodation { Name = "Tent Site", Code = "T" });
            lAccomodations.Add(new Accomodation { Name = "Unique", Code = "S" });

            return lAccomodations;
        }
	}
}
