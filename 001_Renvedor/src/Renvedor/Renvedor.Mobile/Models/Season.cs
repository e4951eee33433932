/*
 * Campground season: open all year, or the open and close dates.
 */
using System;

namespace Renvedor.Mobile.Models
{
    [Serializable]
    public class Season
    {
        public string SeasonID { get; set; }
        public bool OpenAllYear { get; set; }
        public DateTime OpenDate { get; set; }
        public DateTime CloseDate { get; set; }
    }
}
