/*
 * Shapes extended-stay offers for a page, with flags that hide the photo and specials sections
 * when their lists are null or empty.
 */
using System;
using System.Collections.Generic;
using Renvedor.MobileApplicationV3.Models;
using System.Linq;

namespace Renvedor.MobileApplicationV3.ViewModels.Campgrounds
{
    public class ExtendedStaysPageViewModel
    {
        public List<ExtendedStaysViewModel> ExtendedStays { get; set; }
    }

    public class ExtendedStaysViewModel
    {
        public string ExtendedStayID { get; set; }
        public string SalesPitch { get; set; }
        public string ActivitiesSalesPitch { get; set; }

        public List<PhotoViewModel> Photos { get; set; }
        public List<ExtendedStaySpecial> ExtendedStaySpecials { get; set; }

        public bool IsPhotosVisible => Photos?.Any() == true;
        public bool IsExtendedStaysSpecialsVisible => ExtendedStaySpecials?.Any() == true;
        /// <summary>
        /// A null list yields a null count, which compares as false, so the indicator needs at
        /// least two photos.
        /// </summary>
        public bool IsPhotoIndicatorViewVisible => Photos?.Count() > 1;
    }
}
