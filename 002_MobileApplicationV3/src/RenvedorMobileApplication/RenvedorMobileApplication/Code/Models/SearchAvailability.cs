/*
 * Criteria for a site availability search, held in public fields: the campground, the date range,
 * adults and children, the equipment, and the kinds of site wanted.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Models
{
    public class SearchAvailability
    {
        public int ReservationId;
        public int CampgroundId;
        public DateTime StartDate;
        public DateTime EndDate;
        public int Adults;
        public List<Children> Children;
        public int EquipmentLength;
        public string EquipmentType;
        public bool HasSlideOuts;
        public bool HasCabinLodgingSites;
        public bool HasTentSites;
        public bool HasRvSites;
        public bool HasPet;
        /// <summary>
        /// Every new search starts with Distance 250 unless the caller sets another value.
        /// </summary>
        public int Distance = 250;

        public SearchAvailability() { }
    }
}
