/*
 * Extended-stay content for a campground: sales pitches, photos and specials. Both lists are
 * properties with no initializer, so they are null until assigned.
 */
using System;
using System.Collections.Generic;

namespace Renvedor.Mobile.Models
{
    [Serializable]
    public class ExtendedStay
    {
        public string ExtendedStayID { get; set; }
        public string SalesPitch { get; set; }
        public string ActivitiesSalesPitch { get; set; }
        public List<Photo> Photos { get; set; }
        public List<ExtendedStaySpecial> ExtendedStaySpecials { get; set; }
    }
}
