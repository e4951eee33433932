/*
 * Profile of a host: name, description, photo and photo type, owner-since date, and quote.
 */
using System;

namespace Renvedor.Mobile.Models
{
    [Serializable]
    public class Host
    {
        public string HostID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string PhotoType { get; set; }
        public string Photo { get; set; }
        public DateTime OwnerSince { get; set; }
        public string Quote { get; set; }
    }
}
