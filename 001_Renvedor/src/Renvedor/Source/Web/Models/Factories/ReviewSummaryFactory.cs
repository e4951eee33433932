/*
 * Builds a ReviewSummary from a campground XML element, reading the id attribute and the count and
 * average child elements, and falling back to "0", 0 and zero when one is absent.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

using Renvedor.Mobile.Models;

namespace Renvedor.Web.Models.Factories
{
    public class ReviewSummaryFactory
    {
        public ReviewSummary Construct(XElement xeCampground)
        {
            // Campground data comes from the server in en-US format
            NumberFormatInfo nfiFormat = new CultureInfo("en-US").NumberFormat;
            decimal dAverage = xeCampground.Elements("average").Any() ? Convert.ToDecimal(xeCampground.Element("average").Value, nfiFormat) : decimal.Zero;

            // Example: an average of 3.74 doubles to 7.48, rounds to 7 and halves to 3.5; 3.75
            // gives 7.5, rounded away from zero to 8, so 4.0.
            return new ReviewSummary()
            {
                CampgroundID = xeCampground.Attributes("id").Any() ? xeCampground.Attribute("id").Value : "0",
                RatingsCount = xeCampground.Elements("count").Any() ? Convert.ToInt32(xeCampground.Element("count").Value) : 0,
                // Ratings are rounded to half stars
                AverageRating = Math.Round(dAverage * 2, MidpointRounding.AwayFromZero) / 2
            };
        }
    }
}
