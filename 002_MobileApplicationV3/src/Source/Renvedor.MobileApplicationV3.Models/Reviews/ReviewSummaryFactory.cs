/*
 * Builds a ReviewSummary from one campground XML element: its id attribute, vote counts, and
 * overall, cabin, RV, tent and special ratings. A missing element or attribute gives zero; a
 * present but malformed value throws a format exception to the caller. Ratings are parsed with
 * en-US number rules and rounded to the nearest half point.
 */
using System;
using System.Xml.Linq;
using System.Globalization;
using System.Linq;

namespace Renvedor.MobileApplicationV3.Models
{
    public class ReviewSummaryFactory
    {
        public ReviewSummary Construct(XElement campgroundElement)
        {
            //whoa, culture! use en-US cause campground data comes from server that way...
            var cultureInfo = new CultureInfo("en-US");
            // Fixes the decimal separator to a point, so "4.5" reads the same whatever the device
            // culture is.
            var sNumberFormat = cultureInfo.NumberFormat;


            var reviewSummary = new ReviewSummary();

            //campground ID
            reviewSummary.CampgroundID = campgroundElement.Attributes("id").Any() ? Convert.ToInt32(campgroundElement.Attribute("id").Value) : 0;

            //ratings count
            reviewSummary.RatingsCount = campgroundElement.Elements("count").Any() ? Convert.ToInt32(campgroundElement.Element("count").Value) : 0;

            //overall rating
            var overallRating = campgroundElement.Elements("average").Any() ? Convert.ToDecimal(campgroundElement.Element("average").Value, sNumberFormat) : decimal.Zero;
            // Doubling, rounding and halving snaps to half steps: 3.74 gives 7.48, then 7, then
            // 3.5; 3.75 gives 7.5, which rounds away from zero to 8, giving 4.0.
            reviewSummary.AverageRating = Math.Round(overallRating * 2, MidpointRounding.AwayFromZero) / 2;


            //cabin vote count
            reviewSummary.CabinCount = campgroundElement.Elements("cabinCount").Any() ? Convert.ToInt32(campgroundElement.Element("cabinCount").Value) : 0;

            //cabin vote rating score
            var cabinRating = campgroundElement.Elements("cabinRating").Any() ? Convert.ToDecimal(campgroundElement.Element("cabinRating").Value, sNumberFormat) : decimal.Zero;
            // Cabin rating uses the same half-step rounding; a missing cabinRating stays 0.
            reviewSummary.CabinRating = Math.Round(cabinRating * 2, MidpointRounding.AwayFromZero) / 2;


            //rv vote count
            reviewSummary.RvCount = campgroundElement.Elements("rvCount").Any() ? Convert.ToInt32(campgroundElement.Element("rvCount").Value) : 0;

            //rv vote rating score
            var rvRating = campgroundElement.Elements("rvRating").Any() ? Convert.ToDecimal(campgroundElement.Element("rvRating").Value, sNumberFormat) : decimal.Zero;
            // RV rating is snapped to half steps the same way; e.g. 2.2 gives 4.4, then 4, then
            // 2.0.
            reviewSummary.RvRating = Math.Round(rvRating * 2, MidpointRounding.AwayFromZero) / 2;


            //tent vote count
            reviewSummary.TentCount = campgroundElement.Elements("tentCount").Any() ? Convert.ToInt32(campgroundElement.Element("tentCount").Value) : 0;

            //tent vote rating score
            var tentRating = campgroundElement.Elements("tentRating").Any() ? Convert.ToDecimal(campgroundElement.Element("tentRating").Value, sNumberFormat) : decimal.Zero;
            // Tent rating follows the same rule, so a tie such as 1.25 gives 2.5, then 3, then
            // 1.5.
            reviewSummary.TentRating = Math.Round(tentRating * 2, MidpointRounding.AwayFromZero) / 2;


            //special vote count
            reviewSummary.SpecialCount = campgroundElement.Elements("specialCount").Any() ? Convert.ToInt32(campgroundElement.Element("specialCount").Value) : 0;

            //special vote rating score
            var specialRating = campgroundElement.Elements("specialRating").Any() ? Convert.ToDecimal(campgroundElement.Element("specialRating").Value, sNumberFormat) : decimal.Zero;
            // Special rating is rounded the same way as the others; a missing element stays zero.
            reviewSummary.SpecialRating = Math.Round(specialRating * 2, MidpointRounding.AwayFromZero) / 2;


            return reviewSummary; ;
        }
    }
}
