/*
 * Builds a CampgroundUpdate from an XML element: the numeric campground id comes from an
 * attribute, and each boolean "updated" flag comes from a child element.
 */
using System;
using System.Xml.Linq;

namespace Renvedor.Mobile.Models.Factories
{
    public class CampgroundUpdateFactory
    {
        public CampgroundUpdateFactory()
        {
        }

        public static CampgroundUpdate Construct(XElement xeCampground)
        {            
            // Each flag element must be present and hold a boolean word, and the id attribute must
            // be an integer; otherwise the call throws.
            return new CampgroundUpdate()
            {
                CampgroundID = Convert.ToInt32(xeCampground.Attribute("id").Value.Trim()),
                ActivitiesUpdated = Convert.ToBoolean(xeCampground.Element("activities").Value.Trim()),
                AttractionsUpdated = Convert.ToBoolean(xeCampground.Element("attractions").Value.Trim()),
                EventsUpdated = Convert.ToBoolean(xeCampground.Element("events").Value.Trim()),
                HotDealsUpdated = Convert.ToBoolean(xeCampground.Element("hotdeals").Value.Trim()),
            };
        }
    }
}
