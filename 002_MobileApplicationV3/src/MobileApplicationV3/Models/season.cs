/*
 * Serializable season record with an open-all-year flag, a list of open and close date pairs and a
 * text description.
 */
using System;
using System.Collections.Generic;

namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class Season
    {
        public bool OpenAllYear { get; set; }

        /// <summary>
        /// OpenDate and CloseDate carry the Obsolete attribute, so any use of them is flagged with
        /// its message.
        /// </summary>
        [Obsolete("This value now comes over from K2 as a combined value - SeasonDateDescription")]
        public DateTime OpenDate { get; set; }

        [Obsolete("This value now comes over from K2 as a combined value - SeasonDateDescription")]
        public DateTime CloseDate { get; set; }

        /// <summary>
        /// SeasonDates has no initializer and stays null until assigned.
        /// </summary>
        public List<SeasonDate> SeasonDates { get; set; }

        public string SeasonDescription { get; set; }
    }
}
