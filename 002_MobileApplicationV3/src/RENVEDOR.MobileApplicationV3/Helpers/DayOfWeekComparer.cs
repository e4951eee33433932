/*
 * Orders OperatingHours by their English day name, from Sunday first through Saturday.
 */
using Renvedor.MobileApplicationV3.Models;
using System.Collections.Generic;

namespace Renvedor.MobileApplicationV3.Helpers
{
    public class DayOfWeekComparer : IComparer<OperatingHours>
    {
        public int Compare(OperatingHours x, OperatingHours y)
        {
            return GetDayOfWeekNumber(x.DayOfWeek).CompareTo(GetDayOfWeekNumber(y.DayOfWeek));
        }

        /// <summary>
        /// Matching ignores case, and any unrecognized name maps to 7 so it sorts after Saturday. A
        /// null day name throws NullReferenceException at ToLower.
        /// </summary>
        private int GetDayOfWeekNumber(string dayOfWeek)
        {
            switch (dayOfWeek.ToLower())
            {
                case "sunday":
                    return 0;
                case "monday":
                    return 1;
                case "tuesday":
                    return 2;
                case "wednesday":
                    return 3;
                case "thursday":
                    return 4;
                case "friday":
                    return 5;
                case "saturday":
                    return 6;
                default:
                    return 7;
            }
        }
    }
}
