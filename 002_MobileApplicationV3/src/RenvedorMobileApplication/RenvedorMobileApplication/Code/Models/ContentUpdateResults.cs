/*
 * Reports a content update: whether content changed, the IDs of the updated campgrounds, and error
 * text. The error properties can only be set within this assembly.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class ContentUpdateResults
    {
        public bool ContentUpdated { get; set; }
        public List<int> CampgroundsUpdated { get; set; }
        public string ErrorMessage { get; internal set; }
        public string Exception { get; internal set; }
    }
}
