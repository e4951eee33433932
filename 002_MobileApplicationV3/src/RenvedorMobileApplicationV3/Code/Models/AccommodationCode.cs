/*
 * One site code of an accommodation, with its name, type and code strings.
 */
using System;
using System.Xml.Serialization;

namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class AccommodationCode
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Code { get; set; }


    }
}
