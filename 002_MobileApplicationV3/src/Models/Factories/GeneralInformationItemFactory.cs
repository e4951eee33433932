using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.ViewModels;
using Renvedor.MobileApplicationV3.ViewModels.Campgrounds;

namespace Renvedor.MobileApplicationV3.Models.Factories
{
    /// <summary>
    /// Creates General Information Item objects from General Information Item source data.
    /// </summary>
    public class GeneralInformationItemFactory
    {
        #region Public Methods

        /// <summary>
        /// Constructs the specified General Information Items for the campground from the specified campground General Information Item element.
        /// </summary>
        /// <param name="campgroundElement">Campground General Information Items Element.</param>
        /// <returns>List of General Information Items.</returns>
        public static List<GeneralInformationItem> Construct(XElement campgroundElement)
        {
            var generalInformationItem = new GeneralInformationItem();
            var generalInformationItems = new List<GeneralInformationItem>();

            if (campgroundElement.Elements("generalinfos").Any() && campgroundElement.Elements("generalinfos").Elements("item").Any())
            {
                foreach (var el in campgroundElement.Element("generalinfos").Elements("item"))
                {
                    generalInformationItem = new GeneralInformationItem();
                    generalInformationItem.Title = el.Element("title").Value.Trim();
                    generalInformationItem.Description = el.Element("description").Value.Trim();

                    generalInformationItems.Add(generalInformationItem);
                }
            }

            return generalInformationItems;
        }

        #endregion Public Methods
    }
}
