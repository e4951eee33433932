/*
 * Decides from date strings whether an event is running now and whether it should be listed. The
 * string overloads parse with the en-US date format and delegate to the DateTime overloads. If
 * either date fails to parse, the answer is false.
 */
using System;
using System.Globalization;

namespace Renvedor.Mobile.Models
{
    public class EventsBLL
    {
        public static bool IsEventActive(string sStartDate, string sEndDate)
        {
            IFormatProvider format = new CultureInfo("en-US").DateTimeFormat;
            DateTimeStyles ds = DateTimeStyles.None;

            bool bActive = false;
            DateTime dtStartDate;
            DateTime dtEndDate;

            if (DateTime.TryParse(sStartDate, format, ds, out dtStartDate) && DateTime.TryParse(sEndDate, format, ds, out dtEndDate))
            {
                bActive = IsEventActive(dtStartDate, dtEndDate);
            }

            return bActive;
        }

        /// <summary>
        /// Both ends are inclusive and compared as full local date-times. An end date with no time
        /// parses as midnight, so the event stops being active when that day begins.
        /// </summary>
        public static bool IsEventActive(DateTime dtStartDate, DateTime dtEndDate)
        {
            bool bActive = false;

            if (DateTime.Now >= dtStartDate && DateTime.Now <= dtEndDate)
            {
                bActive = true;
            }

            return bActive;
        }

        /// <summary>
        /// An event counts as recurring only when both sRecurring and sRecurringEndDate are
        /// non-empty; its display window then ends at the recurring end date. If only one display
        /// date is empty, parsing fails and the result is false.
        /// </summary>
        public static bool DisplayEvent(string sRecurring, string sDisplayStartDate, string sDisplayEndDate, string sRecurringEndDate)
        {
            IFormatProvider format = new CultureInfo("en-US").DateTimeFormat;
            DateTimeStyles ds = DateTimeStyles.None;
            
            bool bDisplay = false;
            bool bIsReccuring = (!string.IsNullOrEmpty(sRecurring) && !string.IsNullOrEmpty(sRecurringEndDate));

            if (string.IsNullOrEmpty(sDisplayStartDate) && string.IsNullOrEmpty(sDisplayEndDate))
            {
                return false;
            }

            if (bIsReccuring)
            {
                sDisplayEndDate = sRecurringEndDate;
            }

            DateTime dtDisplayStartDate;
            DateTime dtDisplayEndDate;

            if (DateTime.TryParse(sDisplayStartDate, format, ds, out dtDisplayStartDate) && DateTime.TryParse(sDisplayEndDate, format, ds, out dtDisplayEndDate))
            {
                bDisplay = DisplayEvent(dtDisplayStartDate, dtDisplayEndDate);
            }

            return bDisplay;
        }

        /// <summary>
        /// Only the date parts are compared. The event is shown if today falls inside the window or
        /// if it starts today or later, whatever its end. For example, a start of tomorrow with an
        /// end of yesterday still shows.
        /// </summary>
        public static bool DisplayEvent(DateTime dtDisplayStartDate, DateTime dtDisplayEndDate)
        {
            bool bDisplay = false;

            if ((dtDisplayEndDate.Date >= DateTime.Now.Date && dtDisplayStartDate.Date <= DateTime.Now.Date) || dtDisplayStartDate.Date >= DateTime.Now.Date)
            {
                bDisplay = true;
            }

            return bDisplay;
        }
    }
}
