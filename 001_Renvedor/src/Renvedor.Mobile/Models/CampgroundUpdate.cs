/*
 * Serializable set of flags marking which content kinds changed for one campground: events,
 * attractions, amenities, activities and hot deals. It is keyed by an int ID, unlike Campground's
 * zero-padded string ID.
 */
using System;

namespace Renvedor.Mobile.Models
{
	[System.Serializable()]
	public class CampgroundUpdate
	{
        public int CampgroundID { get; set; }

        public bool EventsUpdated { get; set; }

        public bool AttractionsUpdated { get; set; }

        public bool AmenitiesUpdated { get; set; }

        public bool ActivitiesUpdated { get; set; }

        public bool HotDealsUpdated { get; set; }
	}
}
