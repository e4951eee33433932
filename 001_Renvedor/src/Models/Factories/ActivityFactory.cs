/*
 * Builds the activity list for one campground from its XML element. The site alias and website URL
 * are read once from generalinfo and are used to clean descriptions and to build absolute photo
 * and document paths. Each activities/item element becomes an Activity, with its links, addresses
 * and documents filled in from child lists. Items that end with neither a title nor a description
 * are left out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Renvedor.Mobile.Helpers;
using System.IO;

namespace Renvedor.Mobile.Models.Factories
{
    public class ActivityFactory
    {
        public static List<Activity> Construct(XElement xeCampground)
        {
            Activity activity = new Activity();
            List<Activity> alActivities = new List<Activity>();

            // With no activities element, or no item under it, the method returns an empty list
            // without reading generalinfo.
            if (xeCampground.Elements("activities").Any() && xeCampground.Elements("activities").Elements("item").Any())
            {
                // Reading .Value on a missing element throws, so generalinfo/alias and
                // generalinfo/website/url must exist whenever there are items; the same holds for
                // each item's title and description.
                var alias = xeCampground.Element("generalinfo").Element("alias").Value.Trim();
                var url = xeCampground.Element("generalinfo").Element("website").Element("url").Value.Trim();


                foreach (XElement xe in xeCampground.Element("activities").Elements("item"))
                {
                    activity = new Activity();
                    activity.Title = xe.Element("title").Value.Trim();
                    activity.Description = xe.Element("description").Value.Trim();

                    if (!String.IsNullOrEmpty(activity.Description))
                    {
                        activity.Description = Utilities.CleanDocuments(activity.Description, alias);
                    }


                    if (xe.Element("photo") != null && !String.IsNullOrEmpty(xe.Element("photo").Value))
                    {
                        // Path.GetFileName keeps only the file name, so a photo value of
                        // "img/big/pool.jpg" becomes the content path plus "activities/pool.jpg".
                        activity.Photo = CampgroundsBLL.GetContentPath(url, alias);
                        activity.Photo += "activities/" + Path.GetFileName(xe.Element("photo").Value.Trim());
                    }

                    if (xe.Element("category") != null)
                    {
                        if (!String.IsNullOrEmpty(xe.Element("category").Value))
                        {
                            // The text must match an enum member name exactly, or Enum.Parse
                            // throws. When the category element is missing, Category keeps its
                            // default.
                            activity.Category = (Activity.CategoryTypes)Enum.Parse(typeof(Attraction.CategoryTypes), xe.Element("category").Value);
                        }
                        else
                        {
                            activity.Category = Activity.CategoryTypes.NotSelected;
                        }
                    }

                    #region Links

                    if (xe.Element("links") != null && xe.Element("links").HasElements)
                    {
                        var links = from el in xe.Element("links").Elements()
                                    select el;

                        foreach (var m in links)
                        {
                            Link link = new Link();
                            link.Text = m.Element("text").Value;
                            link.Url = (!m.Element("url").Value.Contains("http://") && !m.Element("url").Value.Contains("https://"))
                            ? String.Format("http://{0}", m.Element("url").Value)
                            : m.Element("url").Value;

                            activity.Links.Add(link);
                        }
                    }

                    #endregion

                    #region Addresses

                    if (xe.Element("addresses") != null && xe.Element("addresses").HasElements)
                    {
                        var addresses = from el in xe.Element("addresses").Elements()
                                        select el;

                        foreach (var ad in addresses)
                        {
                            decimal lat = default(decimal);
                            decimal longitude = default(decimal);
                            Address add = new Address();

                            add.Address1 = ad.Element("address1").Value;
                            add.Address2 = ad.Element("address2").Value;
                            add.City = ad.Element("city").Value;
                            add.StateProvinceCode = ad.Element("stateprovincecode").Value;
                            add.PostalCode = ad.Element("postalcode").Value;
                            add.PhoneNumber = ad.Element("phonenumber").Value;

                            // Parsing uses the invariant culture, so "45.5" reads the same on
                            // devices whose culture uses a decimal comma. If parsing fails,
                            // TryParse sets the value to 0.
                            decimal.TryParse(ad.Element("latitude").Value, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out lat);
                            decimal.TryParse(ad.Element("longitude").Value, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out longitude);

                            add.Latitude = lat;
                            add.Longitude = longitude;

                            activity.Addresses.Add(add);
                        }
                    }

                    #endregion

                    #region Documents
                    if (xe.Element("documents") != null && xe.Element("documents").HasElements)
                    {
                        var documents = from el in xe.Element("documents").Elements()
                                        select el;

                        foreach (var m in documents)
                        {
                            Document document = new Document();
                            document.DocumentPath = CampgroundsBLL.GetContentPath(url, alias);
                            // Unlike the photo, the document path value is appended as written,
                            // directory parts included.
                            document.DocumentPath += "documents/" + m.Element("documentpath").Value;
                            document.Title = m.Element("text").Value;
                            document.ContentType = m.Element("contenttype").Value;
                            activity.Documents.Add(document);
                        }
                    }
                    #endregion

                    // An item is dropped only if both Title and Description are empty after
                    // trimming and cleaning.
                    if (!String.IsNullOrEmpty(activity.Title) || !String.IsNullOrEmpty(activity.Description))
                    {
                        alActivities.Add(activity);
                    }
                }
            }
            return alActivities;
        }
    }
}
