/*
 * Turns a campground XML element into Event objects: one public overload finds a single event by
 * its id, the other collects every usable event. Both read the campground's alias and website URL
 * from its generalinfo element and pass them to the private per-item builder. That builder parses
 * each field of one events/item element, and uses the alias and URL to build content paths for
 * photos and documents. No state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Renvedor.MobileApplicationV3.Helpers;

namespace Renvedor.MobileApplicationV3.Models.Factories
{
    public class EventFactory
    {
        /// <summary>
        /// Returns a new, empty Event rather than null when the campground has no event items or
        /// none matches the id, so callers cannot use null to test whether an event was found.
        /// </summary>
        public static Event Construct(XElement campgroundElement, string eventId)
        {
            var campgroundEvent = new Event();

            // The alias and website lookups below run only inside this branch, so
            // generalinfo/alias and generalinfo/website/url must be present whenever event items
            // exist.
            if (campgroundElement.Elements("events").Any() && campgroundElement.Elements("events").Elements("item").Any())
            {
                string alias = campgroundElement.Element("generalinfo").Element("alias").Value.Trim();
                string websiteUrl = campgroundElement.Element("generalinfo").Element("website").Element("url").Value.Trim();
                // Ids are compared exactly (ordinal, untrimmed); if two items share an id,
                // FirstOrDefault returns the first in document order.
                XElement eventElement = campgroundElement.Element("events").Elements("item").Where(
                    e => e.Element("id").Value == eventId).FirstOrDefault();
                if (eventElement != null)
                {
                    campgroundEvent = Construct(eventElement, alias, websiteUrl);
                }
            }

            return campgroundEvent;
        }

        /// <summary>
        /// Returns an empty list when there is no events element or it has no item children.
        /// </summary>
        public static List<Event> Construct(XElement campgroundElement)
        {
            var campgroundEvent = new Event();
            var campgroundEvents = new List<Event>();
            if (campgroundElement.Elements("events").Any() && campgroundElement.Elements("events").Elements("item").Any())
            {
                string alias = campgroundElement.Element("generalinfo").Element("alias").Value.Trim();
                string websiteUrl = campgroundElement.Element("generalinfo").Element("website").Element("url").Value.Trim();
                foreach (XElement campgroundEventElement in campgroundElement.Element("events").Elements("item"))
                {
                    campgroundEvent = Construct(campgroundEventElement, alias, websiteUrl);
                    // Items whose title and description are both empty are dropped; an item with
                    // only one of them is kept.
                    if (!string.IsNullOrEmpty(campgroundEvent.Title) || !string.IsNullOrEmpty(campgroundEvent.Description))
                    {
                        campgroundEvents.Add(campgroundEvent);
                    }
                }
            }
            return campgroundEvents;
        }

        /// <summary>
        /// Expects title and description child elements to be present, since their Value is read
        /// without a null check; every other field is optional and keeps the Event's default when
        /// absent.
        /// </summary>
        private static Event Construct(XElement campgroundEventElement, string campgroundAlias, string websiteUrl)
        {
            var campgroundEvent = new Event();

            // Dates are read in US form, so a value like "3/4/…" is read month first, as March 4,
            // whatever the device culture is.
            IFormatProvider dateFormat = new CultureInfo("en-US").DateTimeFormat;
            var dateTimeStyle = System.Globalization.DateTimeStyles.None;
            if (campgroundEventElement.Element("id") != null && !string.IsNullOrEmpty(campgroundEventElement.Element("id").Value))
            {
                campgroundEvent.EventID = campgroundEventElement.Element("id").Value;
            }
            campgroundEvent.Title = campgroundEventElement.Element("title").Value.Trim();
            campgroundEvent.Description = campgroundEventElement.Element("description").Value.Trim();

            // Bug fix for extra new line at start of description
            if (campgroundEvent.Description.StartsWith("<br"))
            {
                // Removes one leading break tag: for "<br />Hello", IndexOf('>') is 5, the
                // substring from 5 is ">Hello", and TrimStart leaves "Hello". Only the first tag
                // is stripped.
                campgroundEvent.Description = campgroundEvent.Description.Substring(campgroundEvent.Description.IndexOf('>'), campgroundEvent.Description.Length - campgroundEvent.Description.IndexOf('>')).TrimStart('>');
            }

            if (!string.IsNullOrEmpty(campgroundEvent.Description))
            {
                campgroundEvent.Description = Utilities.CleanDocuments(campgroundEvent.Description, campgroundAlias);
            }

            if (campgroundEventElement.Element("photo") != null && !string.IsNullOrEmpty(campgroundEventElement.Element("photo").Value))
            {
                // Path.GetFileName keeps only the file name, so "images/pool.jpg" becomes
                // "pool.jpg" and is placed under the campground's events/ content folder.
                campgroundEvent.Photo = CampgroundsBLL.GetContentPath(websiteUrl, campgroundAlias) + "events/" + Path.GetFileName(campgroundEventElement.Element("photo").Value.Trim());
            }

            if (campgroundEventElement.Element("startdatetime") != null && !string.IsNullOrEmpty(campgroundEventElement.Element("startdatetime").Value))
            {
                // Unlike the recurring dates below, Convert.ToDateTime throws FormatException on
                // an unparsable value instead of skipping it.
                campgroundEvent.StartDateTime = Convert.ToDateTime(campgroundEventElement.Element("startdatetime").Value, dateFormat);
            }
            if (campgroundEventElement.Element("enddatetime") != null && !string.IsNullOrEmpty(campgroundEventElement.Element("enddatetime").Value))
            {
                campgroundEvent.EndDateTime = Convert.ToDateTime(campgroundEventElement.Element("enddatetime").Value, dateFormat);
            }

            if (campgroundEventElement.Element("hasstarttime") != null && !string.IsNullOrEmpty(campgroundEventElement.Element("hasstarttime").Value))
            {
                // Convert.ToBoolean accepts "true"/"false" in any letter case; a value such as "1"
                // or "yes" throws FormatException.
                campgroundEvent.HasStartTime = Convert.ToBoolean(campgroundEventElement.Element("hasstarttime").Value);
            }
            if (campgroundEventElement.Element("hasendtime") != null && !string.IsNullOrEmpty(campgroundEventElement.Element("hasendtime").Value))
            {
                campgroundEvent.HasEndTime = Convert.ToBoolean(campgroundEventElement.Element("hasendtime").Value);
            }

            Event.RecurringTypes recurringType;
            // Enum.TryParse is case-sensitive here and also accepts numeric strings; on failure
            // Recurring keeps its default.
            if (campgroundEventElement.Element("recurring") != null && Enum.TryParse(campgroundEventElement.Element("recurring").Value, out recurringType))
            {
                campgroundEvent.Recurring = recurringType;
            }
            if (campgroundEventElement.Element("recurringdateend") != null && !string.IsNullOrEmpty(campgroundEventElement.Element("recurringdateend").Value))
            {
                campgroundEvent.RecurringDateEnd = Convert.ToDateTime(campgroundEventElement.Element("recurringdateend").Value, dateFormat);
            }
            if (campgroundEventElement.Element("recurringdates") != null)
            {
                // A present recurringdates element always yields a list, empty if the text is
                // empty; an absent element leaves RecurringDates as the Event default.
                campgroundEvent.RecurringDates = new List<DateTime>();

                if (!string.IsNullOrEmpty(campgroundEventElement.Element("recurringdates").Value))
                {
                    // Entries that fail to parse, including empty pieces from ",," or a trailing
                    // comma, are skipped silently rather than failing the event.
                    var dates = campgroundEventElement.Element("recurringdates").Value.Split(',');
                    foreach (string date in dates)
                    {
                        DateTime parsedDate;
                        if (DateTime.TryParse(date, dateFormat, dateTimeStyle, out parsedDate))
                        {
                            campgroundEvent.RecurringDates.Add(parsedDate);
                        }
                    }
                }
                else
                {
                  campgroundEvent.RecurringDates = new List<DateTime>();
                }
            }

            Event.CostTypes cost;
            if (campgroundEventElement.Element("cost") != null && Enum.TryParse(campgroundEventElement.Element("cost").Value, out cost))
            {
                campgroundEvent.Cost = cost;
            }

            // An absent category element keeps the default, but a present one that is not a valid
            // enum name or number sets NotSelected explicitly.
            if (campgroundEventElement.Element("category") != null)
            {
                Event.CategoryTypes category;
                if (Enum.TryParse(campgroundEventElement.Element("category").Value, out category))
                {
                    campgroundEvent.Category = category;
                }
                else
                {
                    campgroundEvent.Category = Event.CategoryTypes.NotSelected;
                }
            }

            // Each child of links must contain text and url elements; their values are not
            // trimmed.
            if (campgroundEventElement.Element("links") != null && campgroundEventElement.Element("links").HasElements)
            {
                var linkElements = campgroundEventElement.Element("links").Elements().Select(el => el).ToList();
                foreach (var linkElement in linkElements)
                {
                    Link link = new Link();
                    link.Text = linkElement.Element("text").Value;
                    link.Url = (!linkElement.Element("url").Value.Contains("http://") && !linkElement.Element("url").Value.Contains("https://")) ? string.Format("http://{0}", linkElement.Element("url").Value) : linkElement.Element("url").Value;
                    campgroundEvent.Links.Add(link);
                }
            }

            if (campgroundEventElement.Element("documents") != null && campgroundEventElement.Element("documents").HasElements)
            {
                var documents = campgroundEventElement.Element("documents").Elements().Select(el => el).ToList();
                foreach (var documentElement in documents)
                {
                    Document document = new Document();
                    // Unlike the photo path, the document path is appended under documents/ as
                    // given, including any folders in it.
                    document.DocumentPath = CampgroundsBLL.GetContentPath(websiteUrl, campgroundAlias) + "documents/" + documentElement.Element("documentpath").Value;
                    document.Title = documentElement.Element("text").Value;
                    document.ContentType = documentElement.Element("contenttype").Value;
                    campgroundEvent.Documents.Add(document);
                }
            }

            if (campgroundEventElement.Element("addresses") != null && campgroundEventElement.Element("addresses").HasElements)
            {
                var addresses = campgroundEventElement.Element("addresses").Elements().Select(el => el).ToList();
                foreach (var addressElement in addresses)
                {
                    Address address = new Address();
                    address.Address1 = addressElement.Element("address1").Value;
                    address.Address2 = addressElement.Element("address2").Value;
                    address.City = addressElement.Element("city").Value;
                    address.StateProvinceCode = addressElement.Element("stateprovincecode").Value;
                    address.PostalCode = addressElement.Element("postalcode").Value;
                    address.PhoneNumber = addressElement.Element("phonenumber").Value;
                    decimal latitude;
                    // Invariant culture means a period is the decimal point; NumberStyles.Number
                    // also allows a sign and thousands separators. If parsing fails, the
                    // coordinate is left as 0.
                    decimal.TryParse(addressElement.Element("latitude").Value, NumberStyles.Number, CultureInfo.InvariantCulture, out latitude);
                    decimal longitude;
                    decimal.TryParse(addressElement.Element("longitude").Value, NumberStyles.Number, CultureInfo.InvariantCulture, out longitude);
                    address.Latitude = latitude;
                    address.Longitude = longitude;
                    // Every address child needs all eight elements, including address2 and
                    // phonenumber, even when they are empty.
                    campgroundEvent.Addresses.Add(address);
                }
            }

            return campgroundEvent;
        }
    }
}
