/*
 * Reads a campground's hotdeals XML section into a list of HotDeal models, each tagged as coming
 * from the CMS. Every hotdeal element is parsed inside its own try block, so an element whose
 * fields fail to convert is left out while the others are still returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Renvedor.MobileApplicationV3.Helpers;

namespace Renvedor.MobileApplicationV3.Models.Factories
{
    /// <summary>
    /// Creates Hot Deal objects from Hot Deal source data.
    /// </summary>
    public class HotDealFactory
    {
        #region Public Methods

        /// <summary>
        /// Constructs the specified Hot Deals for the campground from the specified campground Hot Deal element.
        /// </summary>
        /// <param name="campgroundElement">Campground Hot Deals Element.</param>
        /// <returns>List of Hot Deals.</returns>
        public static List<HotDeal> Construct(XElement campgroundElement)
        {
            // With the en-US format info, the ':' in the date pattern means a colon, whatever the
            // server's current culture is.
            var provider = new CultureInfo("en-US").DateTimeFormat;
            var hotDeal = new HotDeal();
            var hotDeals = new List<HotDeal>();
            if (campgroundElement.Elements("hotdeals").Any() && campgroundElement.Elements("hotdeals").Elements("hotdeal").Any())
            {
                // A missing alias element only gives a null Alias, but generalinfo itself must
                // exist or a NullReferenceException escapes outside the try block.
                var alias = campgroundElement.Element("generalinfo").Element("alias")?.Value.Trim();

                foreach (var el in campgroundElement.Element("hotdeals").Elements("hotdeal"))
                {
                    hotDeal = new HotDeal();
                    hotDeal.Source = HotDeal.Sources.Cms;
                    try
                    {
                        hotDeal.Code = el.Element("code")?.Value.Trim();
                        hotDeal.Title = el.Element("title")?.Value.Trim();
                        // Convert.ToBoolean treats a missing element (null) as false; text other
                        // than true or false, in any letter case, throws FormatException, and the
                        // empty catch then skips this deal.
                        hotDeal.Public = Convert.ToBoolean(el.Element("public")?.Value.Trim());
                        // Each date must match the pattern exactly: four-digit year, two-digit
                        // month and day, a literal T, then 24-hour time with seconds. Missing or
                        // non-matching text yields DateTime.MinValue instead of an error.
                        hotDeal.ValidStartDate = DateTime.TryParseExact(el.Element("validstartdate")?.Value.Trim(), "yyyy-MM-dd'T'HH:mm:ss", provider, DateTimeStyles.None, out var date1) ? date1 : DateTime.MinValue;
                        hotDeal.ValidEndDate = DateTime.TryParseExact(el.Element("validenddate")?.Value.Trim(), "yyyy-MM-dd'T'HH:mm:ss", provider, DateTimeStyles.None, out var date2) ? date2 : DateTime.MinValue;
                        hotDeal.DisplayStartDate = DateTime.TryParseExact(el.Element("displaystartdate")?.Value.Trim(), "yyyy-MM-dd'T'HH:mm:ss", provider, DateTimeStyles.None, out var date3) ? date3 : DateTime.MinValue;
                        hotDeal.DisplayEndDate = DateTime.TryParseExact(el.Element("displayenddate")?.Value.Trim(), "yyyy-MM-dd'T'HH:mm:ss", provider, DateTimeStyles.None, out var date4) ? date4 : DateTime.MinValue;
                        hotDeal.Terms = el.Element("terms")?.Value.Trim();
                        hotDeal.Description = el.Element("description")?.Value.Trim();
                        // An absent or empty photo element leaves Photo null.
                        hotDeal.Photo = el.Elements("photo").Any() && !string.IsNullOrEmpty(el.Element("photo")?.Value) ? el.Element("photo").Value.Trim() : null;
                        // VkrRequired is true only when the trimmed code is exactly *V, compared
                        // case-sensitively.
                        hotDeal.VkrRequired = (hotDeal.Code == "*V") ? true : false;
                        hotDeal.CampgroundId = el.Element("id")?.Value;
                        hotDeal.Alias = alias;
                        // The deal is added only after every field is set, so an exception partway
                        // through leaves nothing half-built in the list.
                        hotDeals.Add(hotDeal);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return hotDeals;
        }

        #endregion Public Methods
    }
}
