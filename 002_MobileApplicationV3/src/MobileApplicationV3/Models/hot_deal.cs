/*
 * Serializable hot deal record holding a code, text, validity and display windows, a source and
 * site filters, plus computed properties for activity, display and national scope. The activity
 * and display checks are delegated to HotDealsBLL with the stored dates and Public flag, and the
 * date range text is formatted here.
 */
using System;

namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class HotDeal
    {
        public string HotDealID { get; set; }
        public string Code { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public DateTime ValidStartDate { get; set; }
        public DateTime ValidEndDate { get; set; }
        public DateTime DisplayStartDate { get; set; }
        public DateTime DisplayEndDate { get; set; }
        public bool Public { get; set; }
        public string Terms { get; set; }
        public int OrderNum { get; set; }

        public enum Sources
        {
            Cms,
            KampSight
        }

        public Sources Source { get; set; }
        public string Photo { get; set; }
        public string SiteType { get; set; }
        public string SiteCategory { get; set; }
        public bool VkrRequired { get; set; }
        public bool KidsFree { get; set; }
        public string CampgroundId { get; set; }
        public string Alias { get; set; }

        /// <summary>
        /// Recomputed on every read from ValidStartDate and ValidEndDate.
        /// </summary>
        public bool HotDealActive => HotDealsBLL.IsHotDealActive(ValidStartDate, ValidEndDate);
        /// <summary>
        /// Passes the Public flag, the display window and ValidEndDate on each read.
        /// </summary>
        public bool DisplayHotDeal => HotDealsBLL.DisplayHotDeal(Public, DisplayStartDate, DisplayEndDate, ValidEndDate);

        /// <summary>
        /// Any code beginning with an asterisk returns true, so "*9", "*V" and "*X1" all count as
        /// national; Code must be non-null.
        /// </summary>
        public bool IsNationalHotDeal => Code.StartsWith("*") || Code == "*9" || Code == "*V";

        public string ValidDateRange
        {
            get
            {
                // A start date equal to the 2000-01-01 sentinel yields an empty string instead of
                // a range.
                if (ValidStartDate.Date == new DateTime(2000, 1, 1).Date)
                {
                    return "";
                }
                // When start and end fall on the same day, only one date is shown, formatted with
                // the full month name, the unpadded day and the four-digit year in the current
                // culture.
                if (ValidStartDate.Date == ValidEndDate.Date)
                {
                    return ValidStartDate.ToString("MMMM d, yyyy");
                }
                // Otherwise start and end are joined by " - " exactly as stored, with no check
                // that the end follows the start.
                return ValidStartDate.ToString("MMMM d, yyyy") + " - " + ValidEndDate.ToString("MMMM d, yyyy");
            }
        }
    }
}
