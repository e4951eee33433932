/*
 * Serializable service that belongs to a group, identified by its own ID and its GroupID.
 */
using System;

namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class GroupService
    {
        public string GroupServiceID { get; set; }
        public string GroupID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }

    }
}
