/*
 * Describes accommodation types (name, short code and optional site codes) used as campground
 * filter choices, with ID as an auto-incremented SQLite primary key.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace Renvedor.Mobile.Models
{
    [Serializable()]
    public class Accomodation
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public String Name { get; set; }

        public string Code { get; set; }

        public List<AccomodationCode> SiteCodes { get; set; }
    }

    [Serializable()]
    public class AccomodationCode
    {
        public String Name { get; set; }

        public String Type { get; set; }

        public string Code { get; set; }
    }

}
