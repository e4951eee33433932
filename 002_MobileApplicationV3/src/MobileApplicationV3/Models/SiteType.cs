/*
 * Serializable site type record combining text descriptors, a numeric ID, one floor plan and a
 * list of site images.
 */
using System;
using System.Collections.Generic;

namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class SiteTypesDELETE
    {
        public string SiteTypeID { get; set; }
        public int RENVEDORSiteTypeID { get; set; }
        public string Types { get; set; }
        public string Sections { get; set; }
        public string Category { get; set; }
        public string Criteria { get; set; }
        public string ImagePath { get; set; }

        public Floorplan Floorplan { get; set; }
        /// <summary>
        /// SiteImages is a public field that starts as an empty list, while Floorplan starts null
        /// until assigned.
        /// </summary>
        public List<SiteImage> SiteImages = new List<SiteImage>();
    }
}
