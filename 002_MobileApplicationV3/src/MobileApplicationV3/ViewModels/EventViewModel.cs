/*
 * Carries one event's data for display, together with two static lookups that map category and
 * recurrence enum values to user-facing labels. Each lookup builds a new dictionary on every
 * access, so callers that read it repeatedly should keep a local copy. The photo address is built
 * from the stored path and the requested height.
 */
using Renvedor.MobileApplicationV3.Models;
using static Renvedor.MobileApplicationV3.Models.Event;
using System;
using System.Collections.Generic;

namespace Renvedor.MobileApplicationV3.ViewModels
{
    public class EventViewModel
    {
        public string EventID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string PlainDescription { get; set; }
        public string Photo { get; set; }
        public string Group { get; set; }
        public DateTime? StartDateTime { get; set; }
        public DateTime? EndDateTime { get; set; }
        public bool HasStartTime { get; set; }
        public bool HasEndTime { get; set; }
        /// <summary>
        /// Links, Documents and Addresses are public fields initialised to empty lists, so they are
        /// never null unless reassigned.
        /// </summary>
        public List<Link> Links = new List<Link>();
        public List<Document> Documents = new List<Document>();
        public List<Address> Addresses = new List<Address>();
        public RecurringTypes? Recurring { get; set; }
        public DateTime? RecurringDateEnd { get; set; }
        /// <summary>
        /// Has no initialiser, so it stays null until set.
        /// </summary>
        public List<DateTime> RecurringDates { get; set; }
        public CostTypes Cost { get; set; }
        public int OrderNum { get; set; }
        public bool Archived { get; set; }
        public CategoryTypes Category { get; set; }
        public string FormattedDate { get; set; }

        /// <summary>
        /// Only two categories are mapped; reading another value through the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public static Dictionary<CategoryTypes, string> Categories
        {
            get
            {
                return new Dictionary<CategoryTypes, string>()
                {
                    { CategoryTypes.Campground, "Campground Event" },
                    { CategoryTypes.Local, "Local Area Event" }
                };
            }
        }

        public static Dictionary<RecurringTypes, string> Recurrings
        {
            get
            {
                // Labels for every recurrence value the view may show; a value missing here throws
                // when read through the indexer.
                return new Dictionary<RecurringTypes, string>()
                {
                    { RecurringTypes.EveryDay, "Every Day" },
                    { RecurringTypes.EveryWeekday, "Every Weekday" },
                    { RecurringTypes.EveryWeekend, "Every Weekend" },
                    { RecurringTypes.EveryWeek, "Every Week" },
                    { RecurringTypes.EveryTwoWeeks, "Every Two Weeks" },
                    { RecurringTypes.OnceAMonth, "Once A Month" },
                    { RecurringTypes.OnceAYear, "Once A Year" }
                };
            }
        }

        public string ShareLink { get; set; }

        public int PhotoContainerHeight { get; set; }

        public int PhotoHeight { get; set; }

        public int PhotoContainerWidth { get; set; }

        public int PhotoWidth { get; set; }
        
        public string PhotoDisplayUrl
        {
            get
            {
                // No empty check: a null Photo still yields the host with only the height query.
                return $"https://renvedor.example{this.Photo}?h={this.PhotoHeight}";
            }
        }
    }
}
