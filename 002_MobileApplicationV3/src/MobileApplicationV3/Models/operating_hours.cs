/*
 * Serializable record of one day's opening state, with opening and closing times stored as integer
 * minutes.
 */
using System;
namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class OperatingHours
    {
        public string OperatingHoursID { get; set; }
        public string DayOfWeek { get; set; }
        public bool IsOpen { get; set; }
        public int OpeningMinute { get; set; }
        public int ClosingMinute { get; set; }
    }
}
