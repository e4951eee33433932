/*
 * Holds the device's content state: file and folder locations for XML, zip and SQLite data, the
 * content revision and last update date, flags tracking whether preferences and data are available
 * or being extracted, and the data size. It has no primary key attribute, unlike the preference
 * records beside it. The five XML location members are public fields; every other member is a
 * property.
 */
using System;

using SQLite;

namespace Renvedor.Mobile.Models
{
    [Serializable]
	public class ContentProfile
    {
        public string CampgroundXmlLocation;
        public string CampgroundReviewSummariesXmlLocation;
        public string CampgroundsXmlLocation;
        public string CampgroundsUpdatedXmlLocation;
        public string TestCampgroundsXmlLocation;


        public long Revision { get; set; }
        public DateTime DateLastUpdated { get; set; }
        public string SqlLiteLocation { get; set; }

        public string DefaultAssetLocation { get; set; }
        public string DefaultZipFile { get; set; }
		public string TempZipFile { get; set; }

        public string DataLocation { get; set; }
        public string AppDataLocation { get; set; }

        public string XmlDataLocation { get; set; }
        public string XmlTempDataLocation { get; set; }

		public string XmlDataProcessingFile { get; set; }

        public bool IsPreferencesAvailable { get; set; }
        public bool IsDataExtracting { get; set; }
        public bool IsDataAvailable { get; set; }

		public long DataSize { get; set; }

    }
}
