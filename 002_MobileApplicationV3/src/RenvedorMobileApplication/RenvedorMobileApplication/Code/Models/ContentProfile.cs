using System;
using Xamarin.Essentials;

namespace Renvedor.MobileApplicationV3.Models
{
    [Serializable]
    public class ContentProfile
    {
        public ContentProfile()
        {
        }
        public long Revision { get; set; }
        public DateTime DateLastUpdated { get; set; }
        public string SqlLiteLocation { get; set; }

        //Where our embedded files are stored
        public string DefaultAssetLocation { get; set; }
        public string DefaultZipFile { get; set; }
        public string TempZipFile { get; set; }

        //Where files will be extracted to, and our databases stored
        public string DataLocation { get; set; }
        public string AppDataLocation { get; set; }

        public string XmlDataLocation { get; set; }
        public string XmlTempDataLocation { get; set; }

        //A list of asset zip files to be processed during an update
        public string XmlDataProcessingFile { get; set; }


        public string CampgroundXmlLocation;
        public string CampgroundReviewSummariesXmlLocation;
        public string CampgroundsXmlLocation;
        public string CampgroundsUpdatedXmlLocation;
        public string TestCampgroundsXmlLocation;

        public string ContentUpdateProcessingFile { get; set; }

        public bool IsPreferencesAvailable { get; set; } = false;
        public bool IsDataExtracting { get; set; }
        public bool IsDataAvailable { get; set; }
        public long DataSize { get; set; }
        public bool IsContentUpdating { get; set; }

    }
}
