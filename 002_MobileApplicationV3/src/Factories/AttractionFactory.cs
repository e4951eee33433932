/*
 * Builds a list of Attraction objects from a campground XML element by reading each
 * attractions/item child, along with its links and addresses. The campground's generalinfo alias
 * and website url are read once and reused for every item, to clean descriptions and to build
 * photo paths. Items whose title and description are both empty are dropped. An element with no
 * attractions items yields an empty list.
 */
using Renvedor.MobileApplicationV3.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Renvedor.MobileApplicationV3.Models.Factories
{
    public class AttractionFactory
    {
        public static List<Attraction> Construct(XElement campgroundElement)
        {
            var attraction = new Attraction();
            var objectList = new List<Attraction>();

            if (campgroundElement.Elements("attractions").Any() && campgroundElement.Elements("attractions").Elements("item").Any())
            {
                //Generate item data.
                string alias = campgroundElement.Element("generalinfo").Element("alias").Value.Trim();
                // Element(...).Value is used here without null checks, so once any item exists, a
                // missing generalinfo, alias, website or url element throws a
                // NullReferenceException.
                string screenname = campgroundElement.Element("generalinfo").Element("website").Element("url").Value.Trim();
                foreach (XElement item in campgroundElement.Element("attractions").Elements("item"))
                {
                    attraction = new Attraction();
                    attraction.Title = item.Element("title").Value.Trim();
                    attraction.Description = item.Element("description").Value.Trim();
                    // CleanDocuments runs only on non-empty descriptions, after trimming.
                    if (!string.IsNullOrEmpty(attraction.Description))
                    {
                        attraction.Description = Utilities.CleanDocuments(attraction.Description, alias);
                    }
                    if (item.Element("photo") != null && !string.IsNullOrEmpty(item.Element("photo").Value))
                    {
                        // Only the file name of the photo value is kept, so "img/pool.jpg" becomes
                        // the content path plus "attractions/pool.jpg".
                        attraction.Photo = CampgroundsBLL.GetContentPath(screenname, alias) + "attractions/" + Path.GetFileName(item.Element("photo").Value.Trim());
                    }
                    if (item.Element("category") != null)
                    {
                        Attraction.CategoryTypes parsedCategory;
                        // A category text that matches no CategoryTypes name falls back to Other,
                        // while a missing category element leaves the property at its default.
                        attraction.Category = Enum.TryParse(item.Element("category").Value, out parsedCategory) ? parsedCategory : Attraction.CategoryTypes.Other;
                    }
                    if (item.Element("links") != null && item.Element("links").HasElements)
                    {
                        //Generate link data.
                        foreach (XElement link in item.Element("links").Elements().Select(el => el))
                        {
                            // Each link child must have both text and url elements, or reading
                            // Value throws.
                            Link l = new Link();
                            l.Text = link.Element("text").Value;
                            l.Url = (!link.Element("url").Value.Contains("http://") && !link.Element("url").Value.Contains("https://") ? string.Format("http://{0}", link.Element("url").Value) : link.Element("url").Value);
                            attraction.Links.Add(l);
                        }
                    }
                    if (item.Element("addresses") != null && item.Element("addresses").HasElements)
                    {
                        //Generate address data.
                        foreach (XElement address in item.Element("addresses").Elements().Select(el => el))
                        {
                            // Each address child must contain all eight fields read below, or
                            // reading Value throws.
                            Address a = new Address();
                            a.Address1 = address.Element("address1").Value;
                            a.Address2 = address.Element("address2").Value;
                            a.City = address.Element("city").Value;
                            a.StateProvinceCode = address.Element("stateprovincecode").Value;
                            a.PostalCode = address.Element("postalcode").Value;
                            a.PhoneNumber = address.Element("phonenumber").Value;
                            decimal lat;
                            // When parsing fails, TryParse leaves the value at 0. Invariant
                            // culture means the decimal separator must be a dot.
                            decimal.TryParse(address.Element("latitude").Value, NumberStyles.Number, CultureInfo.InvariantCulture, out lat);
                            decimal lon;
                            decimal.TryParse(address.Element("longitude").Value, NumberStyles.Number, CultureInfo.InvariantCulture, out lon);
                            a.Latitude = lat;
                            a.Longitude = lon;
                            attraction.Addresses.Add(a);
                        }
                    }

                    // An item is kept when it has a title or a description; links or addresses
                    // alone do not keep it.
                    if (!string.IsNullOrEmpty(attraction.Title) || !string.IsNullOrEmpty(attraction.Description))
                    {
                        objectList.Add(attraction);
                    }
                }
            }
            return objectList;
        }
    }
}
