/*
 * Decides whether a hot deal is active or should be shown, from date strings parsed with en-US
 * month-first rules. Each string overload returns false if any value fails to parse, and otherwise
 * delegates to its DateTime overload, which compares against the device's local DateTime.Now.
 */
using System;
using System.Globalization;

namespace Renvedor.MobileApplicationV3.Models
{
    public class HotDealsBLL
    {
        #region SF Hot Deal Helpers
        public static bool IsHotDealActive(string startDateInput, string endDateInput)
        {
            DateTimeFormatInfo dateInfo = new CultureInfo("en-US").DateTimeFormat;
            DateTimeStyles style = DateTimeStyles.None;

            bool isActive = false;

            DateTime startDate;
            DateTime endDate;

            // Both dates must parse; if either fails, the deal is treated as inactive rather than
            // throwing.
            if (DateTime.TryParse(startDateInput, dateInfo, style, out startDate) &&
                DateTime.TryParse(endDateInput, dateInfo, style, out endDate))
            {
                isActive = IsHotDealActive(startDate, endDate);
            }

            return isActive;
        }

        public static bool IsHotDealActive(DateTime startDate, DateTime endDate)
        {
            bool isActive = false;

            // Both bounds are inclusive. A date-only end value parses to midnight, so the deal
            // stops being active at the start of its end day.
            if (DateTime.Now >= startDate && DateTime.Now <= endDate)
            {
                isActive = true;
            }

            return isActive;
        }

        public static bool DisplayHotDeal(string isPublicInput, string displayStartDate, string displayEndDate, string validEndDateInput)
        {
            DateTimeFormatInfo dateInfo = new CultureInfo("en-US").DateTimeFormat;
            DateTimeStyles style = DateTimeStyles.None;

            bool toDisplay = false;

            bool isPublic;

            DateTime displayDateStart;
            DateTime displayDateEnd;
            DateTime validDateEnd;

            // Case-insensitive, so "True" and "TRUE" also count; any other value is false and
            // skips date parsing.
            isPublic = (isPublicInput.ToLower() == "true") ? true : false;

            if (isPublic && DateTime.TryParse(displayStartDate, dateInfo, style, out displayDateStart) && DateTime.TryParse(displayEndDate, dateInfo, style, out displayDateEnd) && DateTime.TryParse(validEndDateInput, dateInfo, style, out validDateEnd))
            {
                toDisplay = DisplayHotDeal(isPublic, displayDateStart, displayDateEnd, validDateEnd);
            }

            return toDisplay;
        }

        public static bool DisplayHotDeal(bool isPublic, DateTime displayStartDate, DateTime displayEndDate, DateTime validEndDate)
        {
            bool toDisplay = false;

            // Adding one day keeps a date-only end value effective through its whole final day;
            // e.g. an end date at midnight keeps the deal visible until midnight of the next day.
            // The start date is not extended.
            if (isPublic && (DateTime.Now >= displayStartDate && DateTime.Now <= displayEndDate.AddDays(1)) && (DateTime.Now <= validEndDate.AddDays(1)))
            {
                toDisplay = true;
            }

            return toDisplay;
        }
        #endregion
    }
}
