/*
 * SQLite row for an accommodation kind, with its name, its code and a list of AccommodationCode
 * site codes.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class Accommodation
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public List<AccommodationCode> SiteCodes { get; set; }
    }
}
