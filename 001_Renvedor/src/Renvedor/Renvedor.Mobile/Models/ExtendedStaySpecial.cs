/*
 * A special offered under an extended stay, linked by ExtendedStayID, with a title, description
 * and show window.
 */
using System;

namespace Renvedor.Mobile.Models
{
    [Serializable]
    public class ExtendedStaySpecial
    {
        public string ExtendedStaySpecialID { get; set; }
        public string ExtendedStayID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public DateTime ShowStartDate { get; set; }
        public DateTime ShowEndDate { get; set; }
    }
}
