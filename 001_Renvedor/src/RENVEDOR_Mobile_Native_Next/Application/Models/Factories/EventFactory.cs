/*
 * Builds Event models from a campground XML element. One public overload looks up a single event
 * by id, and the other returns every event item that has a title or description. Both read the
 * campground's alias and website url from generalinfo and pass each event item, with those two
 * values, to a private overload that maps its child elements onto an Event. That mapper builds
 * photo and document paths through CampgroundsBLL.GetContentPath, parses dates with en-US formats,
 * and parses recurring, cost and category as enum names.
 */
using System;
using System.Linq;
using System.IO;
using System.Xml.Linq;

namespace Renvedor.Mobile.Models.Factories
{
    public class EventFactory
    {
        public EventFactory()
        {
        }

        /// <summary>
        /// Returns a default Event, not null, when the campground has no event items or when no
        /// item's id equals sEventID. The comparison is exact and case-sensitive, with no trimming.
        /// </summary>
        public static Event Construct(XElement xeCampground, string sEventID)
        {
            var @event = new Event();

            // The generalinfo alias and url are read only after at least one events/item is found.
            if (xeCampground.Elements("events").Any() && xeCampground.Elements("events").Elements("item").Any())
            {
                string sCampgroundAlias = xeCampground.Element("generalinfo").Element("alias").Value.Trim();
                string sWebsiteUrl = xeCampground.Element("generalinfo").Element("website").Element("url").Value.Trim();
                // When ids repeat, FirstOrDefault takes the first matching item.
                var xeEvent = xeCampground.Element("events").Elements("item").Where(e => e.Element("id").Value == sEventID).FirstOrDefault();
                if (xeEvent != null)
                    @event = Construct(xeEvent, sCampgroundAlias, sWebsiteUrl);
            }
            return @event;
        }

        /// <summary>
        /// Items are mapped in document order, and the result is empty, never null, when there are
        /// no event items.
        /// </summary>
        public static System.Collections.Generic.List<Event> Construct(XElement xeCampground)
        {
            var ev = new Event();            
            var @events = new System.Collections.Generic.List<Event>();

            if (xeCampground.Elements("events").Any() && xeCampground.Elements("events").Elements("item").Any())
            {
                var sCampgroundAlias = xeCampground.Element("generalinfo").Element("alias").Value.Trim();
                var sWebsiteUrl = xeCampground.Element("generalinfo").Element("website").Element("url").Value.Trim();

                foreach (var @event in xeCampground.Element("events").Elements("item"))
                {
                    ev = Construct(@event, sCampgroundAlias, sWebsiteUrl);

                    //If an event contains neither a title nor a description, don't display it
                    if(!string.IsNullOrEmpty(ev.Title) || !string.IsNullOrEmpty(ev.Description))
                        events.Add(ev);
                }
                    
            }

            return events;
        }

        /// <summary>
        /// Optional elements are applied only when present and non-empty; otherwise the Event keeps
        /// its own defaults. Title and description are read unconditionally. Links, documents and
        /// addresses are appended to the Event's existing collections.
        /// </summary>
        private static Event Construct(XElement xeCampgroundEvent, string sCampgroundAlias, string sWebsiteUrl)
        {
            var campgroundEvent = new Event();
            // With en-US fixed, the start, end, recurring-end and recurring dates are read
            // month-before-day, whatever the device culture.
            var provider = new System.Globalization.CultureInfo("en-US").DateTimeFormat;
            var styles = System.Globalization.DateTimeStyles.None;
            

            //If the event id exists
            if (xeCampgroundEvent.Element("id") != null && !string.IsNullOrEmpty(xeCampgroundEvent.Element("id").Value))
                campgroundEvent.EventID = xeCampgroundEvent.Element("id").Value;

            campgroundEvent.Title = xeCampgroundEvent.Element("title").Value.Trim();
            // For a description beginning "<br />Hello", the strip below finds the first '>' at
            // index 5 and takes the substring ">Hello". Trimming the leading '>' then leaves
            // "Hello". Tags later in the text are untouched, and CleanDocuments runs on the
            // stripped text.
            campgroundEvent.Description = xeCampgroundEvent.Element("description").Value.Trim();

            //If the description starts with "<br" remove it
            if (campgroundEvent.Description.StartsWith("<br"))
                campgroundEvent.Description = campgroundEvent.Description.Substring(campgroundEvent.Description.IndexOf('>'), campgroundEvent.Description.Length - campgroundEvent.Description.IndexOf('>')).TrimStart('>');

            //Fix the document links in the description
            if (!string.IsNullOrEmpty(campgroundEvent.Description))
                campgroundEvent.Description = Helpers.Utilities.CleanDocuments(campgroundEvent.Description, sCampgroundAlias);

            // Path.GetFileName keeps only the file name of the photo value, so any folder part is
            // dropped and the image is placed under the content path's events folder.
            if (xeCampgroundEvent.Element("photo") != null && !string.IsNullOrEmpty(xeCampgroundEvent.Element("photo").Value))
                campgroundEvent.Photo = CampgroundsBLL.GetContentPath(sWebsiteUrl, sCampgroundAlias) + "events/" + Path.GetFileName(xeCampgroundEvent.Element("photo").Value.Trim());
            
            // Convert.ToDateTime throws on text it cannot parse, unlike the TryParse used for
            // recurring dates. That exception propagates out of both public overloads.
            if (xeCampgroundEvent.Element("startdatetime") != null && !string.IsNullOrEmpty(xeCampgroundEvent.Element("startdatetime").Value))
                campgroundEvent.StartDateTime = Convert.ToDateTime(xeCampgroundEvent.Element("startdatetime").Value, provider);

            if (xeCampgroundEvent.Element("enddatetime") != null && !string.IsNullOrEmpty(xeCampgroundEvent.Element("enddatetime").Value))
                campgroundEvent.EndDateTime = Convert.ToDateTime(xeCampgroundEvent.Element("enddatetime").Value, provider);

            // Convert.ToBoolean accepts only "True" or "False", in any letter case; other text
            // such as "1" throws.
            if (xeCampgroundEvent.Element("hasstarttime") != null && !string.IsNullOrEmpty(xeCampgroundEvent.Element("hasstarttime").Value))
                campgroundEvent.HasStartTime = Convert.ToBoolean(xeCampgroundEvent.Element("hasstarttime").Value);

            if (xeCampgroundEvent.Element("hasendtime") != null && !string.IsNullOrEmpty(xeCampgroundEvent.Element("hasendtime").Value))
                campgroundEvent.HasEndTime = Convert.ToBoolean(xeCampgroundEvent.Element("hasendtime").Value);

            // Enum.Parse expects a case-sensitive member name or a numeric value, and throws on an
            // unknown name.
            if (xeCampgroundEvent.Element("recurring") != null && !string.IsNullOrEmpty(xeCampgroundEvent.Element("recurring").Value))
                campgroundEvent.Recurring = (Event.RecurringTypes)Enum.Parse(typeof(Event.RecurringTypes), xeCampgroundEvent.Element("recurring").Value);

            if (xeCampgroundEvent.Element("recurringdateend") != null && !string.IsNullOrEmpty(xeCampgroundEvent.Element("recurringdateend").Value))
                campgroundEvent.RecurringDateEnd = Convert.ToDateTime(xeCampgroundEvent.Element("recurringdateend").Value, provider);

            // When recurringdates is present, the list is replaced with a new one, which stays
            // empty for an empty value. Each comma-separated entry is parsed on its own, and
            // entries that fail are skipped, so a partly bad list still yields its good dates.
            if(xeCampgroundEvent.Element("recurringdates") != null)
            {
                campgroundEvent.RecurringDates = new System.Collections.Generic.List<DateTime>();
                if (!string.IsNullOrEmpty(xeCampgroundEvent.Element("recurringdates").Value))
                {
                    foreach (var recurringDate in xeCampgroundEvent.Element("recurringdates").Value.Split(','))
                    {
                        DateTime d;
                        if (DateTime.TryParse(recurringDate, provider, styles, out d))
                            campgroundEvent.RecurringDates.Add(d);
                    }
                }
                else
                    campgroundEvent.RecurringDates = new System.Collections.Generic.List<DateTime>(); 
            }
                

            if (xeCampgroundEvent.Element("cost") != null && !string.IsNullOrEmpty(xeCampgroundEvent.Element("cost").Value))
                campgroundEvent.Cost = (Event.CostTypes)Enum.Parse(typeof(Event.CostTypes), xeCampgroundEvent.Element("cost").Value);

            // An empty category maps to NotSelected, while a missing element leaves the Event's
            // default.
            if (xeCampgroundEvent.Element("category") != null)
            {
                if (!string.IsNullOrEmpty(xeCampgroundEvent.Element("category").Value))
                    campgroundEvent.Category = (Event.CategoryTypes)Enum.Parse(typeof(Event.CategoryTypes), xeCampgroundEvent.Element("category").Value);
                else
                    campgroundEvent.Category = Event.CategoryTypes.NotSelected;
            }
                

            if (xeCampgroundEvent.Element("links") != null && xeCampgroundEvent.Element("links").HasElements)
            {
                foreach (XElement xeLinks in from el in xeCampgroundEvent.Element("links").Elements() select el)
                {
                    var link = new Link();
                    link.Text = xeLinks.Element("text").Value;
                    link.Url = !xeLinks.Element("url").Value.Contains("http://") && !xeLinks.Element("url").Value.Contains("https://") ? string.Format("http://{0}", xeLinks.Element("url").Value) : xeLinks.Element("url").Value;
                    campgroundEvent.Links.Add(link);
                }
            }

            if (xeCampgroundEvent.Element("documents") != null && xeCampgroundEvent.Element("documents").HasElements)
            {
                foreach (var xeDocuments in from el in xeCampgroundEvent.Element("documents").Elements() select el)
                {
                    var d = new Document();
                    // Unlike the photo, documentpath is appended unchanged, so any subfolders in
                    // it stay beneath the documents folder.
                    d.DocumentPath = CampgroundsBLL.GetContentPath(sWebsiteUrl, sCampgroundAlias) + "documents/" + xeDocuments.Element("documentpath").Value;
                    d.Title = xeDocuments.Element("text").Value;
                    d.ContentType = xeDocuments.Element("contenttype").Value;
                    campgroundEvent.Documents.Add(d);
                }
            }

            if (xeCampgroundEvent.Element("addresses") != null && xeCampgroundEvent.Element("addresses").HasElements)
            {
                foreach (var xeAddresses in from el in xeCampgroundEvent.Element("addresses").Elements() select el)
                {
                    decimal dLatitude = 0;
                    decimal dLongitude = 0;
                    // A coordinate that fails to parse stays 0. Invariant culture makes '.' the
                    // decimal separator, and NumberStyles.Number also allows a sign and thousands
                    // separators.
                    System.Decimal.TryParse(xeAddresses.Element("latitude").Value, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out dLatitude);
                    System.Decimal.TryParse(xeAddresses.Element("longitude").Value, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out dLongitude);

                    var a = new Address();
                    a.Address1 = xeAddresses.Element("address1").Value;
                    a.Address2 = xeAddresses.Element("address2").Value;
                    a.City = xeAddresses.Element("city").Value;
                    a.StateProvinceCode = xeAddresses.Element("stateprovincecode").Value;
                    a.PostalCode = xeAddresses.Element("postalcode").Value;
                    a.PhoneNumber = xeAddresses.Element("phonenumber").Value;
                    a.Latitude = dLatitude;
                    a.Longitude = dLongitude;
                    campgroundEvent.Addresses.Add(a);
                }
            }                

            return campgroundEvent;
        }
    }
}
