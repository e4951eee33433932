/*
 * Shapes a campground's group and retreat offering, with a page title and a photo indicator flag.
 */
using System.Collections.Generic;
using Renvedor.MobileApplicationV3.Models;
using Newtonsoft.Json;

namespace Renvedor.MobileApplicationV3.ViewModels.Campgrounds
{
    public class GroupViewModel
    {
        public int GroupId { get; set; }
        public string SalesPitch { get; set; }
        public string GroupServicesSalesPitch { get; set; }

        public List<PhotoViewModel> Photos { get; set; }
        public List<GroupService> GroupServices { get; set; }

        public string CampgroundName { get; set; }

        /// <summary>
        /// The campground name is appended only when it is non-empty, giving Groups and Retreats at
        /// X.
        /// </summary>
        public string TitleDisplayText => !string.IsNullOrEmpty(CampgroundName) ? $"Groups and Retreats at {CampgroundName}" : "Groups and Retreats";
        /// <summary>
        /// Shown only for two or more photos; a null list gives false.
        /// </summary>
        public bool IsPhotoIndicatorViewVisible => (Photos?.Count > 1);


    }
}
