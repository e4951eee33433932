/*
 * Turns an Event into one display string made of a date or date range, optional start and end
 * times, and an optional recurrence label. StartDateTime and EndDateTime must both have values, or
 * .Value throws InvalidOperationException.
 */
using System;

using Renvedor.Mobile.Models;

namespace Renvedor.Mobile.AL.Helpers
{
	public class CampgroundHelper
	{
		public static string FormatEventDate(Event eEvent)
		{
			string sEventDateTime = string.Empty;
			string sEventTime = string.Empty;
			string sEventLocation = string.Empty;

			sEventDateTime = eEvent.StartDateTime.Value.ToString("MMM d");

			// For a multi-day event in the same month and year, start day 3 and end day 5 give
			// "Mmm 3 - 5, yyyy". Across months, the end date appears as "Mmm d" instead.
			if (eEvent.EndDateTime.Value.Date > eEvent.StartDateTime.Value.Date)
			{
				if (eEvent.EndDateTime.Value.Month == eEvent.StartDateTime.Value.Month)
				{
					sEventDateTime += string.Format(" - {0}", eEvent.EndDateTime.Value.Day);
				}
				else
				{
					sEventDateTime += string.Format(" - {0}", eEvent.EndDateTime.Value.ToString("MMM d"));
				}
				if (eEvent.StartDateTime.Value.Year == eEvent.EndDateTime.Value.Year)
				{
					sEventDateTime += string.Format(", {0}", eEvent.StartDateTime.Value.Year);
				}
				else
				{
					// Across years, the whole string is replaced with two full "MMM d, yyyy"
					// dates, followed by a trailing space.
					sEventDateTime = string.Format("{0} - {1} ", eEvent.StartDateTime.Value.ToString("MMM d, yyyy"), eEvent.EndDateTime.Value.ToString("MMM d, yyyy"));
				}
			}
			else if (eEvent.StartDateTime.Value.Date == eEvent.StartDateTime.Value.Date)
			{
				sEventDateTime += string.Format(", {0}", eEvent.StartDateTime.Value.Year);
			}

			// With minutes of 0 the format is "htt", so 9:00 AM becomes "9am" after lowercasing.
			// Otherwise it is "h:mmtt", for example "9:30am". The end time is appended only when
			// it falls later in the day than the start.
			if ((eEvent.HasStartTime) || (eEvent.HasEndTime))
			{
				sEventTime = eEvent.StartDateTime.Value.ToString("htt");
				if (eEvent.StartDateTime.Value.Minute > 0)
				{
					sEventTime = eEvent.StartDateTime.Value.ToString("h:mmtt");
				}
				if (eEvent.HasEndTime)
				{
					if (eEvent.EndDateTime.Value.TimeOfDay > eEvent.StartDateTime.Value.TimeOfDay)
					{
						sEventTime += string.Format(" - {0}", eEvent.EndDateTime.Value.ToString(eEvent.EndDateTime.Value.Minute > 0 ? "h:mmtt" : "htt"));
					}
				}

				sEventTime = sEventTime.ToLower();
			}

			if (eEvent.Recurring != null)
			{
				if (sEventTime != string.Empty)
				{
					// Recurring's string is parsed into RecurringTypes to look up its label, so a
					// value that is not a member name throws. The result reads "label @ 9am", or
					// just the label when there is no time.
					sEventTime = string.Format("{0} @ {1}", Event.Recurrings[(Event.RecurringTypes)Enum.Parse(typeof(Event.RecurringTypes), eEvent.Recurring.ToString())], sEventTime);
				}
				else
				{
					sEventTime = Event.Recurrings[(Event.RecurringTypes)Enum.Parse(typeof(Event.RecurringTypes), eEvent.Recurring.ToString())];
				}
			}

			return sEventDateTime + (!string.IsNullOrEmpty(sEventTime) ? string.Format(", {0}", sEventTime) : "");
		}

	}
}
