/*
 * Hot deal offer with validity and display date windows, terms, ordering, source, photo, site
 * filters and flags. Its computed properties pass the relevant dates to HotDealsBLL to decide
 * whether the deal is active or should be shown, and inspect Code to tell national deals apart.
 */
using System;

namespace Renvedor.Mobile.Models
{
    [Serializable]
    public class HotDeal
    {
        /// <summary>
        /// Cms is value 0, so a new HotDeal's Source defaults to Cms.
        /// </summary>
        public enum Sources
        {
            Cms,
            KampSight
        }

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
        public Sources Source { get; set; }
        public string Photo { get; set; }
        public string SiteType { get; set; }
        public string SiteCategory { get; set; }
        public bool VkrRequired { get; set; }
        public bool KidsFree { get; set; }

        /// <summary>
        /// Passes only the valid start and end dates to HotDealsBLL, ignoring the display dates.
        /// </summary>
        public bool HotDealActive
        {
            get { return HotDealsBLL.IsHotDealActive(ValidStartDate, ValidEndDate); }
        }
        /// <summary>
        /// Passes the Public flag, the display window and the valid end date to HotDealsBLL, which
        /// makes the decision.
        /// </summary>
        public bool DisplayHotDeal
        {
            get { return HotDealsBLL.DisplayHotDeal(Public, DisplayStartDate, DisplayEndDate, ValidEndDate); }
        }
        /// <summary>
        /// True for any code beginning with "*", for example "*9", "*V" or "*AB"; a code such as
        /// "9*" gives false. Code must be non-null, or StartsWith throws.
        /// </summary>
        public bool IsNationalHotDeal
        {
            get { return Code.StartsWith("*") || Code == "*9" || Code == "*V"; }
        }
    }
}
