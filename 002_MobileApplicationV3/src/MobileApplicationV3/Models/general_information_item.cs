/*
 * Serializable title and description pair for one general information entry.
 */
using System;
namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class GeneralInformationItem
    {
        public string Title { get; set; }
        public string Description { get; set; }
    }
}
