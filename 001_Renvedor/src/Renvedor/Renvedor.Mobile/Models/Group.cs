/*
 * Group-stay content: sales pitches, photos and group services. Both lists are properties that
 * start as null.
 */
using System;
using System.Collections.Generic;

namespace Renvedor.Mobile.Models
{
    [Serializable]
    public class Group
    {
        public string GroupID { get; set; }
        public string SalesPitch { get; set; }
        public string GroupServicesSalesPitch { get; set; }
        public List<Photo> Photos { get; set; }
        public List<GroupService> GroupServices { get; set; }
    }
}
