/*
 * Reads a campground update element into a CampgroundUpdate. The id comes from the element's id
 * attribute, and four child elements flag whether activities, attractions, events and hot deals
 * changed. Every value is required: a missing node throws, as does text that isn't an integer for
 * the id or "true"/"false" for a flag.
 */
using System;
using System.Xml.Linq;

namespace Renvedor.MobileApplicationV3.Models.Factories
{
    public class CampgroundUpdateFactory
    {
        public static CampgroundUpdate Construct(XElement campgroundElement)
        {
            var campgroundUpdate = new CampgroundUpdate();
            campgroundUpdate.CampgroundID = Convert.ToInt32(campgroundElement.Attribute("id").Value.Trim());
            campgroundUpdate.ActivitiesUpdated = Convert.ToBoolean(campgroundElement.Element("activities").Value.Trim());
            campgroundUpdate.AttractionsUpdated = Convert.ToBoolean(campgroundElement.Element("attractions").Value.Trim());
            campgroundUpdate.EventsUpdated = Convert.ToBoolean(campgroundElement.Element("events").Value.Trim());
            campgroundUpdate.HotDealsUpdated = Convert.ToBoolean(campgroundElement.Element("hotdeals").Value.Trim());

            return campgroundUpdate;
        }
    }
}
