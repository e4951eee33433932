/*
 * Serializable notice with a title, description, category and Active flag, identified by
 * SpecialConditionID.
 */
using System;
namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class SpecialCondition
    {
        public string SpecialConditionID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public bool Active { get; set; }
    }
}
