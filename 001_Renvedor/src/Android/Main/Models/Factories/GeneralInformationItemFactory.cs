/*
 * Reads the generalinfos/item children of a campground XML element into a list of
 * GeneralInformationItem objects, each with a trimmed title and description. If the container or
 * its items are absent, the list comes back empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Renvedor.Mobile.Helpers;

namespace Renvedor.Mobile.Models.Factories
{
	public class GeneralInformationItemFactory
	{
		public static List<GeneralInformationItem> Construct(XElement xeCampground)
        {
			GeneralInformationItem giiGeneralInformationItem = new GeneralInformationItem();
			List<GeneralInformationItem> liGeneralInformationItem = new List<GeneralInformationItem>();
			
            // Any() here looks at every generalinfos child, but the loop below reads only the
            // first one through Element, so items under later generalinfos siblings are ignored.
            if (xeCampground.Elements("generalinfos").Any() && xeCampground.Elements("generalinfos").Elements("item").Any())
            {
                foreach (XElement xeGeneralInformationItem in xeCampground.Element("generalinfos").Elements("item"))
                {
					giiGeneralInformationItem = new GeneralInformationItem();
					// Both title and description are required: if either child is missing, Element
					// returns null, the Value read throws, and because nothing catches it the
					// whole call fails.
					giiGeneralInformationItem.Title = xeGeneralInformationItem.Element("title").Value.Trim();
					giiGeneralInformationItem.Description = xeGeneralInformationItem.Element("description").Value.Trim();
					
					liGeneralInformationItem.Add(giiGeneralInformationItem);
				}
			}
            
			return liGeneralInformationItem;
        }
	}
}
