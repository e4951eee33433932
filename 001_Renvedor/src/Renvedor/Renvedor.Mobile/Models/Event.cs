/*
 * Campground or local-area event with dates, recurrence, cost, links, documents, addresses,
 * ordering and archive flag. The static Categories and Recurrings properties map enum values to
 * display labels.
 */
using System;
using System.Collections.Generic;

namespace Renvedor.Mobile.Models
{
    [Serializable]
    public class Event
    {
        public string EventID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Photo { get; set; }
        public string Group { get; set; }
        /// <summary>
        /// Both dates are nullable; HasStartTime and HasEndTime are separate flags stored alongside
        /// them.
        /// </summary>
        public DateTime? StartDateTime { get; set; }
        public DateTime? EndDateTime { get; set; }
        public bool HasStartTime { get; set; }
        public bool HasEndTime { get; set; }
        /// <summary>
        /// Null when the event does not recur; RecurringDates is not initialized, so it stays null
        /// until assigned, unlike the three list fields below.
        /// </summary>
        public RecurringTypes? Recurring { get; set; }
        public DateTime? RecurringDateEnd { get; set; }
        public List<DateTime> RecurringDates { get; set; }
        public CostTypes Cost { get; set; }
        /// <summary>
        /// Public fields initialized empty, so they are non-null on a new Event even when nothing
        /// is added.
        /// </summary>
        public List<Link> Links = new List<Link>();
        public List<Document> Documents = new List<Document>();
        public List<Address> Addresses = new List<Address>();
        public int OrderNum { get; set; }
        public bool Archived { get; set; }
        public CategoryTypes Category { get; set; }

        public enum CostTypes
        {
            Free,
            Fee
        }
        public enum RecurringTypes
        {
            EveryDay,
            EveryWeekend,
            EveryWeekday,
            EveryWeek,
            EveryTwoWeeks,
            OnceAMonth,
            OnceAYear
        }
        /// <summary>
        /// NotSelected has no entry in Categories, so a lookup of it there throws
        /// KeyNotFoundException.
        /// </summary>
        public enum CategoryTypes
        {
            Campground,
            Local,
			NotSelected
        }
        /// <summary>
        /// Builds a new dictionary on every read, so changes a caller makes to it are lost on the
        /// next access. It holds two entries, Campground and Local.
        /// </summary>
        public static Dictionary<CategoryTypes, string> Categories
        {
            get
            {
                Dictionary<CategoryTypes, string> list = new Dictionary<CategoryTypes, string>();
                list.Add(CategoryTypes.Campground, "Campground Event");
                list.Add(CategoryTypes.Local, "Local Area Event");
                return list;
            }
        }

        /// <summary>
        /// Also rebuilt on every read, with all seven recurrence values. Entries are added with
        /// EveryWeekday before EveryWeekend, the reverse of the enum order, so enumerating this
        /// dictionary in insertion order gives Every Day, Every Weekday, Every Weekend, and so on.
        /// </summary>
        public static Dictionary<RecurringTypes, string> Recurrings
        {
            get
            {
                Dictionary<RecurringTypes, string> list = new Dictionary<RecurringTypes, string>();
                list.Add(RecurringTypes.EveryDay, "Every Day");
                list.Add(RecurringTypes.EveryWeekday, "Every Weekday");
                list.Add(RecurringTypes.EveryWeekend, "Every Weekend");
                list.Add(RecurringTypes.EveryWeek, "Every Week");
                list.Add(RecurringTypes.EveryTwoWeeks, "Every Two Weeks");
                list.Add(RecurringTypes.OnceAMonth, "Once A Month");
                list.Add(RecurringTypes.OnceAYear, "Once A Year");
                return list;
            }
        }
    }
}
