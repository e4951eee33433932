/*
 * Decides from date strings whether a hot deal is running now and whether it should be shown. The
 * string overloads parse with the en-US format and delegate to the DateTime overloads. A failed
 * parse, or a non-public deal, gives false.
 */
using System;
using System.Globalization;

namespace Renvedor.Mobile.Models
{
    public class HotDealsBLL
    {
        public static bool IsHotDealActive(string sStartDate, string sEndDate)
        {
            IFormatProvider format = new CultureInfo("en-US").DateTimeFormat;
            DateTimeStyles ds = DateTimeStyles.None;

            bool bActive = false;
            DateTime dtStartDate;
            DateTime dtEndDate;

            if (DateTime.TryParse(sStartDate, format, ds, out dtStartDate) && DateTime.TryParse(sEndDate, format, ds, out dtEndDate))
            {
                bActive = IsHotDealActive(dtStartDate, dtEndDate);
            }

            return bActive;
        }

        /// <summary>
        /// Both ends are inclusive and compared as full date-times. Unlike DisplayHotDeal, the end
        /// date is not extended by a day.
        /// </summary>
        public static bool IsHotDealActive(DateTime dtStartDate, DateTime dtEndDate)
        {
            bool bActive = false;

            if (DateTime.Now >= dtStartDate && DateTime.Now <= dtEndDate)
            {
                bActive = true;
            }

            return bActive;
        }

        public static bool DisplayHotDeal(string sPublic, string sDisplayStartDate, string sDisplayEndDate, string sValidEndDate)
        {
            IFormatProvider format = new CultureInfo("en-US").DateTimeFormat;
            DateTimeStyles ds = DateTimeStyles.None;

            bool bDisplay = false;
            // The comparison is case-insensitive, so "True" and "TRUE" both count as public.
            bool bPublic = sPublic.ToLower() == "true";
            DateTime dtDisplayStartDate;
            DateTime dtDisplayEndDate;
            DateTime dtValidEndDate;

            // Because the operators short-circuit, a non-public deal skips all parsing.
            if (bPublic && 
                DateTime.TryParse(sDisplayStartDate, format, ds, out dtDisplayStartDate) && 
                DateTime.TryParse(sDisplayEndDate, format, ds, out dtDisplayEndDate) &&
                DateTime.TryParse(sValidEndDate, format, ds, out dtValidEndDate))
            {
                bDisplay = DisplayHotDeal(bPublic, dtDisplayStartDate, dtDisplayEndDate, dtValidEndDate);
            }

            return bDisplay;
        }

        /// <summary>
        /// Full date-times are compared, and both end dates get one extra day. An end parsed as
        /// midnight of day D becomes midnight of D+1, so the deal stays visible through all of D.
        /// The deal must also have reached its display start.
        /// </summary>
        public static bool DisplayHotDeal(bool bPublic, DateTime dtDisplayStartDate, DateTime dtDisplayEndDate, DateTime dtValidEndDate)
        {
            bool bDisplay = false;

            if (bPublic && ((DateTime.Now >= dtDisplayStartDate && DateTime.Now <= dtDisplayEndDate.AddDays(1)) && DateTime.Now <= dtValidEndDate.AddDays(1)))
            {
                bDisplay = true;
            }

            return bDisplay;
        }
    }
}
