/*
 * Turns a campground XML element into a list of Attraction objects, one for each attractions/item
 * child that ends up with a title or description. The campground's alias and website URL are read
 * once and then used by every item: the alias for cleaning descriptions, and both together for
 * building photo paths. Each item fills its title, description, photo, category, links and
 * addresses. When there are no attraction items, an empty list is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Renvedor.Mobile.Helpers;
using System.Xml.Linq;

namespace Renvedor.Mobile.Models.Factories
{
    public class AttractionFactory
    {
        /// <summary>
        /// Once items exist, a missing generalinfo/alias or website/url element throws a
        /// NullReferenceException, because Value is read with no null check. The same holds for
        /// each item's title and description, each link's text and url, and each address child
        /// element.
        /// </summary>
        public static List<Attraction> Construct(XElement xeCampground)
        {
            Attraction attr = new Attraction();
            List<Attraction> attraction = new List<Attraction>();

            // Both checks are needed because an attractions element with no item children should
            // return an empty list without reading generalinfo.
            if (xeCampground.Elements("attractions").Any() && xeCampground.Elements("attractions").Elements("item").Any())
            {
                string alias = xeCampground.Element("generalinfo").Element("alias").Value.Trim();
                string mediaUrl = xeCampground.Element("generalinfo").Element("website").Element("url").Value.Trim();

                foreach (var item in xeCampground.Element("attractions").Elements("item"))
                {
                    // Each item gets a new Attraction so that list entries never share one object.
                    attr = new Attraction();

                    attr.Title = item.Element("title").Value.Trim();

                    attr.Description = item.Element("description").Value.Trim();
                    if (!string.IsNullOrEmpty(attr.Description))
                    {
                        // Only non-empty descriptions are passed to CleanDocuments, together with
                        // the campground alias.
                        attr.Description = Utilities.CleanDocuments(attr.Description, alias);
                    }

                    if (item.Element("photo") != null && !string.IsNullOrEmpty(item.Element("photo").Value))
                    {
                        // Only the file name of the photo value is kept, so "img/falls.jpg"
                        // becomes the content path followed by "attractions/falls.jpg".
                        attr.Photo = CampgroundsBLL.GetContentPath(mediaUrl, alias) + "attractions/" + Path.GetFileName(item.Element("photo").Value.Trim());
                    }

                    if (item.Element("category") != null)
                    {
                        if(!string.IsNullOrEmpty(item.Element("category").Value))
                        {
                            // Enum.Parse throws on text that names no CategoryTypes member. A
                            // missing category element leaves Category at its default, while an
                            // empty one sets NotSelected.
                            attr.Category = (Attraction.CategoryTypes)Enum.Parse(typeof(Attraction.CategoryTypes), item.Element("category").Value);
                        }
                        else
                        {
                            attr.Category = Attraction.CategoryTypes.NotSelected;
                        }
                    }

                    if (item.Element("links") != null && item.Element("links").HasElements)
                    {
                        foreach (var link in item.Element("links").Elements().Select(el => el))
                        {
                            Link l = new Link();
                            l.Text = link.Element("text").Value;
                            l.Url = !link.Element("url").Value.Contains("http://") && !link.Element("url").Value.Contains("https://") ? string.Format("http://{0}", link.Element("url").Value) : link.Element("url").Value;
                            attr.Links.Add(l);
                        }
                    }

                    if (item.Element("addresses") != null && item.Element("addresses").HasElements)
                    {
                        foreach (var addr in item.Element("addresses").Elements().Select(el => el))
                        {
                            decimal lat;
                            decimal lng;

                            Address a = new Address();

                            a.Address1 = addr.Element("address1").Value;
                            a.Address2 = addr.Element("address2").Value;
                            a.City = addr.Element("city").Value;
                            a.StateProvinceCode = addr.Element("stateprovincecode").Value;
                            a.PostalCode = addr.Element("postalcode").Value;
                            a.PhoneNumber = addr.Element("phonenumber").Value;
                            // Empty or unparseable coordinates leave lat or lng at 0, because
                            // TryParse outputs zero on failure. The invariant culture reads "45.5"
                            // with a dot on any device locale.
                            decimal.TryParse(addr.Element("latitude").Value, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out lat);
                            decimal.TryParse(addr.Element("longitude").Value, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out lng);
                            a.Latitude = lat;
                            a.Longitude = lng;

                            attr.Addresses.Add(a);
                        }
                    }

                    // An item whose title and description are both empty is dropped, even if it
                    // has a photo, links or addresses.
                    if (!string.IsNullOrEmpty(attr.Title) || !string.IsNullOrEmpty(attr.Description))
                    {
                        attraction.Add(attr);
                    }

                }
            }

            return attraction;
        }
    }
}
