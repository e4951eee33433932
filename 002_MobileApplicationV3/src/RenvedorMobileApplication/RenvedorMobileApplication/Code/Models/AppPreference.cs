/*
 * SQLite row that holds one key/value string preference and has an auto-incremented integer
 * primary key.
 */
using System;
using SQLite;

namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class AppPreference
    {
        public AppPreference()
        {
        }

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
