/*
 * Turns an Event model into an EventViewModel for display. It copies the event's fields and adds
 * an HTML-free description, a formatted date and a share link built from the campground alias,
 * section name, title and ID. It also sets the photo and container sizes chosen by the caller.
 */
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.ViewModels;

namespace Renvedor.MobileApplicationV3.Models.Factories
{
    public static class EventViewModelFactory
    {
        /// <summary>
        /// A null event returns null instead of throwing, so callers must handle a null view model.
        /// The default sizes make each container about half the photo: 320 high for a 640-high
        /// photo, and 213 wide for a 427-wide photo.
        /// </summary>
        public static EventViewModel Construct(Event eEvent, string campgroundAlias, int photoContainerHeight = 320, int photoHeight = 640, int photoContainerWidth = 213, int photoWidth = 427)
        {
            if (eEvent == null)
            {
                return null;
            }

            var eventViewModel = new EventViewModel
            {
                EventID = eEvent.EventID,
                Title = eEvent.Title,
                Description = eEvent.Description,
                PlainDescription = eEvent.Description.RemoveHtmlTags(),
                Photo = eEvent.Photo,
                Group = eEvent.Group,
                StartDateTime = eEvent.StartDateTime,
                EndDateTime = eEvent.EndDateTime,
                HasStartTime = eEvent.HasStartTime,
                HasEndTime = eEvent.HasEndTime,
                Recurring = eEvent.Recurring,
                RecurringDateEnd = eEvent.RecurringDateEnd,
                RecurringDates = eEvent.RecurringDates,
                Cost = eEvent.Cost,
                OrderNum = eEvent.OrderNum,
                Archived = eEvent.Archived,
                Category = eEvent.Category,
                Links = eEvent.Links,
                Documents = eEvent.Documents,
                Addresses = eEvent.Addresses,
                FormattedDate = CampgroundHelper.FormatEventDate(eEvent),
                ShareLink = CampgroundHelper.GetCampgroundShareLink(campgroundAlias, "events", eEvent.Title, eEvent.EventID),
                PhotoContainerHeight = photoContainerHeight,
                PhotoHeight = photoHeight,
                PhotoContainerWidth = photoContainerWidth,
                PhotoWidth = photoWidth
            };

            return eventViewModel;
        }
    }
}
