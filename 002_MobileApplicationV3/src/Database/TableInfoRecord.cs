/*
 * A plain data holder of six settable fields with no behaviour.
 */
namespace Renvedor.MobileApplicationV3.Models
{
    public class TableInfoRecord
    {
        public int cid { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        /// <summary>
        /// Held as an int, not a bool, like pk below.
        /// </summary>
        public int notnull { get; set; }
        public string dflt_value { get; set; }
        public int pk { get; set; }
    }
}
