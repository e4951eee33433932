/*
 * Serializable record linking a floor plan file name to a site type and campground by string IDs,
 * plus an integer standard floor plan ID.
 */
using System;
namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class Floorplan
    {
        public string FloorPlanID { get; set; }
        public string SiteTypeID { get; set; }
        public string CampgroundID { get; set; }
        public string FloorPlanFileName { get; set; }
        public int StandardFloorplanID { get; set; }
    }
}
