/*
 * SQLite row for a named campground search filter. The three list properties are marked Ignore, so
 * SQLite does not map them, while the string columns such as AmenitiesData, AccommodationsData and
 * SegmentationsData are mapped.
 */
using SQLite;
using System;
using System.Collections.Generic;

namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class CampgroundFilter
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// SavedFilter treats 1900-01-01 in StartDate or EndDate as no date.
        /// </summary>
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool OpenAllYear { get; set; }
        public bool OpenNow { get; set; }
        public string CampgroundSeason { get; set; }
        public string AmenitiesData { get; set; }
        public string AccommodationsData { get; set; }
        public string SegmentationsData { get; set; }

        [Ignore]
        public List<Amenity> Amenities { get; set; }
        [Ignore]
        public List<Accommodation> Accommodations { get; set; }
        [Ignore]
        public List<Campground.SegmentationTypes> Segmentations { get; set; }
    }
}
