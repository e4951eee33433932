/*
 * Title and description pair for a general information entry.
 */
using System;

namespace Renvedor.Mobile.Models
{
    [Serializable]
    public class GeneralInformationItem
    {
        public string Title { get; set; }
        public string Description { get; set; }
    }
}
