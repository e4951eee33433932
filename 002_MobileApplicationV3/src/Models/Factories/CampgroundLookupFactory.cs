/*
 * Builds a Campground from one campground XML element by reading named child elements, trimming
 * their text and converting values. Numbers and dates are parsed with en-US formats, so results
 * don't depend on the device culture. Children read directly, such as id, name, latitude, city and
 * the two phone numbers, must exist, or reading Value throws. Optional ones are probed with
 * Elements(...).Any() and fall back to defaults. After the plain fields, it rewrites a non-empty
 * image path from the website URL and alias on the object, then fills a Season from the optional
 * season element.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Renvedor.MobileApplicationV3.Helpers;

namespace Renvedor.MobileApplicationV3.Models.Factories
{
    public class CampgroundLookupFactory
    {
        public static Campground Construct(XElement campgroundElement)
        {
            var campground = new Campground();
            campground.CampgroundID = Convert.ToInt32(campgroundElement.Element("id").Value.Trim());
            campground.Name = campgroundElement.Element("name").Value.Trim();
            campground.Alias = campgroundElement.Element("alias").Value.Trim();
            // A missing activatereservations element means reservations are on. When the element
            // is present, Convert.ToBoolean accepts "true" or "false" in any case and throws on
            // other text.
            campground.ActivateReservations = campgroundElement.Elements("activatereservations").Any() ? Convert.ToBoolean(campgroundElement.Element("activatereservations").Value) : true;
            // The en-US format makes "." the decimal separator, so "43.65" parses to 43.65 even on
            // a device whose culture uses commas.
            NumberFormatInfo numberFormat = new CultureInfo("en-US").NumberFormat;
            campground.Latitude = Convert.ToDecimal(campgroundElement.Element("latitude").Value.Trim(), numberFormat);
            campground.Longitude = Convert.ToDecimal(campgroundElement.Element("longitude").Value.Trim(), numberFormat);
            campground.Address = campgroundElement.Element("address").Value.Trim();
            campground.City = campgroundElement.Element("city").Value.Trim();
            campground.StateProvince = campgroundElement.Element("stateprovince").Value.Trim();
            campground.StateProvinceCode = campgroundElement.Element("stateprovincecode").Value.Trim();
            campground.PostalCode = campgroundElement.Element("postalcode").Value.Trim();
            campground.Country = campgroundElement.Element("country").Value.Trim();
            string campgroundImage = campgroundElement.Element("campgroundimage").Value.Trim();
            campground.CampgroundImage = (!string.IsNullOrEmpty(campgroundImage)) ? campgroundImage : string.Empty;
            // defaultimage is optional: the null-conditional leaves DefaultImage null when the
            // element is absent, while the fields above throw instead.
            campground.DefaultImage = campgroundElement.Element("defaultimage")?.Value.Trim();
            if (campgroundElement.Elements("segmentation").Any())
            {
                // Matching ignores case and surrounding spaces, so " Resort" maps to Resort. Any
                // other text, including an empty value, falls back to Standard, as does a missing
                // element.
                var segmentation = campgroundElement.Element("segmentation").Value.Trim().ToLower();
                switch (segmentation)
                {
                    case "journey":
                        campground.Segmentation = Campground.SegmentationTypes.Journey;
                        break;
                    case "holiday":
                        campground.Segmentation = Campground.SegmentationTypes.Holiday;
                        break;
                    case "resort":
                        campground.Segmentation = Campground.SegmentationTypes.Resort;
                        break;
                    default:
                        campground.Segmentation = Campground.SegmentationTypes.Standard;
                        break;
                }
            }
            else
            {
                campground.Segmentation = Campground.SegmentationTypes.Standard;
            }

            if (campgroundElement.Elements("amenities").Any())
            {
                campground.Amenities = campgroundElement.Element("amenities").Value.Trim();
            }

            // sitecategories takes precedence over accomodations when both exist. If neither
            // exists, Accomodations is left as the Campground default.
            if (campgroundElement.Elements("sitecategories").Any())
            {
                campground.Accomodations = campgroundElement.Element("sitecategories").Value.Trim();
            }
            else if (campgroundElement.Elements("accomodations").Any())
            {
                campground.Accomodations = campgroundElement.Element("accomodations").Value.Trim();
            }

            // Campground image path updates
            if (!string.IsNullOrEmpty(campground.CampgroundImage))
            {
                // Skipped for an empty image so no path is built for a campground without one. It
                // runs after Alias is set, so the content path uses the trimmed alias.
                campground.CampgroundImage = Factories.PhotoFactory.GetNewImagePath(CampgroundsBLL.GetContentPath(campground.WebsiteUrl, campground.Alias), campground.CampgroundImage);
            }

            // Season is always created, even without a season element, so callers get a non-null
            // Season whose dates and description may stay unset.
            campground.Season = new Season();
            if (campgroundElement.Elements("season").Any())
            {
                IFormatProvider dateFormat = new CultureInfo("en-US").DateTimeFormat;
                DateTimeStyles dateTimeStyle = System.Globalization.DateTimeStyles.None;
                DateTime openDate = new DateTime();
                DateTime closeDate = new DateTime();

                // Season Dates
                if (campgroundElement.Element("season").Elements("seasondates").Any() && campgroundElement.Element("season").Elements("seasondates").Elements("seasondate").Any())
                {
                    // SeasonDates is only created when at least one seasondate exists. Otherwise
                    // it keeps whatever value Season starts with.
                    campground.Season.SeasonDates = new System.Collections.Generic.List<SeasonDate>();

                    foreach (XElement xSeasonDate in campgroundElement.Element("season").Element("seasondates").Elements("seasondate"))
                    {
                        // Entries with a blank open or close date are skipped, but a seasondate
                        // lacking either element throws.
                        if (!string.IsNullOrWhiteSpace(xSeasonDate.Element("opendate").Value.Trim()) && !string.IsNullOrWhiteSpace(xSeasonDate.Element("closedate").Value.Trim()))
                        {
                            // The TryParse results are not checked: text that doesn't parse as an
                            // en-US date yields DateTime.MinValue, and that value is still added
                            // as a season date.
                            DateTime.TryParse(xSeasonDate.Element("opendate").Value.Trim(), dateFormat, dateTimeStyle, out openDate);
                            DateTime.TryParse(xSeasonDate.Element("closedate").Value.Trim(), dateFormat, dateTimeStyle, out closeDate);

                            campground.Season.SeasonDates.Add(new SeasonDate
                            {
                                OpenDate = openDate,
                                CloseDate = closeDate
                            });
                        }
                    }
                }

                // Only the text "true", ignoring case, sets OpenAllYear. Anything else, such as
                // "1" or "yes", gives false. A season element without openallyear throws.
                campground.Season.OpenAllYear = campgroundElement.Element("season").Element("openallyear").Value.Trim().ToLower() == "true" ? true : false;
                campground.Season.SeasonDescription = campgroundElement.Elements("season").Elements("description").Any() ? campgroundElement.Element("season").Element("description").Value.Trim() : null;
            }

            // Blank phone numbers become null rather than empty strings.
            campground.PhoneNumberReservation = !string.IsNullOrWhiteSpace(campgroundElement.Element("phonenumberreservation").Value.Trim()) ? campgroundElement.Element("phonenumberreservation").Value.Trim() : null;
            campground.PhoneNumberInformation = !string.IsNullOrWhiteSpace(campgroundElement.Element("phonenumberinformation").Value.Trim()) ? campgroundElement.Element("phonenumberinformation").Value.Trim() : null;

            return campground;
        }
    }
}
