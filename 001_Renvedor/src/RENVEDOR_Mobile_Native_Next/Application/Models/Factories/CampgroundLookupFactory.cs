/*
 * Turns one campground XML element into a Campground by reading fixed child elements and trimming
 * their text. Coordinates are parsed with a fixed culture, and the segmentation text is mapped
 * onto an enum. The comma-separated amenity and site-category lists are split into sets. Once
 * every field is filled, the image value is rewritten into a full path, because it depends on the
 * alias read earlier. Element(...) returns null for a missing child, so any required element that
 * is absent makes the .Value access throw.
 */
using System.Linq;
using System.Xml.Linq;
using System;
using System.Collections.Generic;

namespace Renvedor.Mobile.Models.Factories
{
    public class CampgroundLookupFactory
    {
        public CampgroundLookupFactory()
        {
        }

        public static Campground Construct(XElement xeCampground)
        {
            // The en-US number format makes "45.52" parse with a period as the decimal separator
            // whatever the device culture is; on a comma-decimal culture the same text would be
            // read wrongly or fail.
            var provider = new System.Globalization.CultureInfo("en-US").NumberFormat;
            var cg = new Campground();
            cg.CampgroundID = xeCampground.Element("id").Value.Trim();
            cg.Name = xeCampground.Element("name").Value.Trim();
            cg.Alias = xeCampground.Element("alias").Value.Trim();
            // An absent activatereservations element means reservations are on. When it is
            // present, its text must be a boolean word such as "true" or "False", otherwise
            // Convert throws FormatException.
            cg.ActivateReservations = xeCampground.Elements("activatereservations").Any() ? Convert.ToBoolean(xeCampground.Element("activatereservations").Value) : true;
            cg.Latitude = Convert.ToDecimal(xeCampground.Element("latitude").Value.Trim(), provider);
            cg.Longitude = Convert.ToDecimal(xeCampground.Element("longitude").Value.Trim(), provider);
            cg.Address = xeCampground.Element("address").Value.Trim();
            cg.City = xeCampground.Element("city").Value.Trim();
            cg.StateProvince = xeCampground.Element("stateprovince").Value.Trim();
            cg.StateProvinceCode = xeCampground.Element("stateprovincecode").Value.Trim();
            cg.PostalCode = xeCampground.Element("postalcode").Value.Trim();
            cg.Country = xeCampground.Element("country").Value.Trim();
            cg.CampgroundImage = xeCampground.Element("campgroundimage").Value.Trim();

            if (xeCampground.Elements("segmentation").Any())
            {
                // Lower-casing makes the match case-insensitive, so "Resort" and "RESORT" both
                // give Resort. Unrecognised text, like a missing element, falls back to Standard.
                switch (xeCampground.Element("segmentation").Value.Trim().ToLower())
                {
                    case "journey":
                        cg.Segmentation = Campground.SegmentationTypes.Journey;
                        break;
                    case "holiday":
                        cg.Segmentation = Campground.SegmentationTypes.Holiday;
                        break;
                    case "resort":
                        cg.Segmentation = Campground.SegmentationTypes.Resort;
                        break;
                    default:
                        cg.Segmentation = Campground.SegmentationTypes.Standard;
                        break;
                }
            }
            else
            {
                cg.Segmentation = Campground.SegmentationTypes.Standard;
            }
                

            if (xeCampground.Elements("amenities").Any())
            {
                HashSet<string> amenities = new HashSet<string>();
                string sAmenities = xeCampground.Element("amenities").Value.Trim();

                // An empty amenities element leaves FilterAmenities at whatever Campground starts
                // with, instead of assigning an empty set.
                if (!string.IsNullOrEmpty(sAmenities))
                {
                    foreach (string s in sAmenities.Split(','))
                    {
                        // The set removes repeats, so "Pool, Wifi,Pool" gives {"Pool", "Wifi"}.
                        amenities.Add(s.Trim());
                    }

                    cg.FilterAmenities = amenities;
                }
            }

            if (xeCampground.Elements("sitecategories").Any())
            {
                HashSet<string> amenities = new HashSet<string>();
                string sAmenities = xeCampground.Element("sitecategories").Value.Trim();

                //SiteCategories restricted to RV, Cabins and Tent only
                if (!string.IsNullOrEmpty(sAmenities))
                {
                    foreach (string s in sAmenities.Split(','))
                    {
                        Accomodation acc = new Accomodation();
                        acc.Code = s.Trim();

                        // Only the codes R, T, K and S get a display name; any other code leaves
                        // acc.Name at its default.
                        switch(s.Trim())
                        {
                            case "R":
                                acc.Name = "RV Site";
                                break;
                            case "T":
                                acc.Name = "Tent Site";
                                break;
                            case "K":
                                acc.Name = "Cabins & Lodging";
                                break;
                            case "S":
                                acc.Name = "Unique";
                                break;
                        }

                        // The set stores display names rather than codes, so "R,T,R" gives {"RV
                        // Site", "Tent Site"}.
                        amenities.Add(acc.Name);                        
                    }

                    cg.FilterAccomodations = amenities;
                }
            }

            // The path is rebuilt only when the XML supplied an image, so an empty value stays
            // empty.
            if (!string.IsNullOrEmpty(cg.CampgroundImage))
            {
                cg.CampgroundImage = PhotoFactory.GetNewImagePath(CampgroundsBLL.GetContentPath(cg.WebsiteUrl, cg.Alias), cg.CampgroundImage);
            }
                

            return cg;
        }
    }
}
