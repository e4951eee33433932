/*
 * Serializable record of a closure period bounded by start and end dates.
 */
using System;
namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class Closure
    {
        public string ClosureID { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}
