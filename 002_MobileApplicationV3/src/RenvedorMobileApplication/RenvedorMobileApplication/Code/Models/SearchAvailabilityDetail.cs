/*
 * Availability outcome for one site class: whether it is available, how many sites, any error
 * text, and the text and URL of a reserve link.
 */
using System;
using System.Xml.Serialization;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class SearchAvailabilityDetail
    {
        public int SiteClassId { get; set; }
        public string SiteClass { get; set; }
        public bool IsAvailable { get; set; }
        public int AvailableCount { get; set; }
        public string ErrorMessage { get; set; }
        public string ReserveLinkText { get; set; }
        public string ReserveLinkUrl { get; set; }

    }
}
