/*
 * Serializable pair of open and close dates for one season span.
 */
using System;

namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class SeasonDate
    {
        public DateTime OpenDate { get; set; }
        public DateTime CloseDate { get; set; }
    }
}
