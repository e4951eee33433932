/*
 * Builds a ContentProfile that says where content lives on the device and what state it is in.
 * Every path hangs off the Xamarin.Essentials app data directory except DefaultAssetLocation and
 * DefaultZipFile, which stay relative. Once the paths are set, it reads the revision number and
 * last update time from revision.txt. Two marker files, xmlextract.txt and BuildRunning.txt, flag
 * an extraction or a content update in progress.
 */
using Plugin.FirebaseCrashlytics;
using System;
using System.IO;
using System.Text;
using Xamarin.Essentials;

namespace Renvedor.MobileApplicationV3.Models
{
    public class ContentProfileFactory : IContentProfileFactory
    {
        public ContentProfile Construct()
        {
            ContentProfile returnVal = new ContentProfile();

            returnVal.SqlLiteLocation = Path.Combine(FileSystem.AppDataDirectory, "AppData/sqlitev3.db");
            returnVal.DefaultAssetLocation = "AppData/Xml";
            returnVal.DefaultZipFile = Path.Combine(returnVal.DefaultAssetLocation, "Xml.zip");
            returnVal.DataLocation = FileSystem.AppDataDirectory;
            returnVal.TempZipFile = Path.Combine(FileSystem.AppDataDirectory, "Xml.zip");
            returnVal.AppDataLocation = Path.Combine(FileSystem.AppDataDirectory, "AppData");
            returnVal.XmlDataLocation = Path.Combine(returnVal.AppDataLocation, "Xml");
            returnVal.XmlTempDataLocation = Path.Combine(returnVal.AppDataLocation, "TempXml");
            returnVal.CampgroundXmlLocation = Path.Combine(returnVal.XmlDataLocation, "CampgroundXml");
            returnVal.CampgroundsXmlLocation = Path.Combine(returnVal.XmlDataLocation, "Campgrounds.xml");
            returnVal.CampgroundsUpdatedXmlLocation = Path.Combine(returnVal.XmlDataLocation, "CampgroundsUpdated.xml");
            returnVal.CampgroundReviewSummariesXmlLocation = Path.Combine(returnVal.XmlDataLocation, "CampgroundReviewSummaries.xml");
            // XmlDataLocation must be set first, because revision.txt is read from there.
            returnVal.Revision = GetRevisionNumber(returnVal.XmlDataLocation);
            returnVal.XmlDataProcessingFile = Path.Combine(returnVal.AppDataLocation, "xmlextract.txt");
            returnVal.ContentUpdateProcessingFile = Path.Combine(returnVal.AppDataLocation, "BuildRunning.txt");
            returnVal.IsDataAvailable = Directory.Exists(returnVal.CampgroundXmlLocation);
            returnVal.IsPreferencesAvailable = File.Exists(returnVal.SqlLiteLocation);

            // DateLastUpdated is taken only when the campground XML directory exists; otherwise it
            // keeps its default, and UpdateContent compares that value against its three-hour
            // cutoff.
            if (returnVal.IsDataAvailable)
            {
                FileInfo revisionFile = new FileInfo(Path.Combine(returnVal.XmlDataLocation, "revision.txt"));
                if (revisionFile != null)
                {
                    // The last update time is the last write time of revision.txt.
                    returnVal.DateLastUpdated = revisionFile.LastWriteTime;
                }
            }

            // The extraction marker overrides the directory check: data counts as unavailable
            // while xmlextract.txt exists, even though DateLastUpdated may already be set above.
            if (File.Exists(returnVal.XmlDataProcessingFile))
            {
                returnVal.IsDataExtracting = true;
                returnVal.IsDataAvailable = false;
            }

            if(File.Exists(returnVal.ContentUpdateProcessingFile))
            {
                //if for some reason it exists and is older than two hours, then delete it
                var lastInfoFile = new FileInfo(returnVal.ContentUpdateProcessingFile)?.LastWriteTime;
                // A marker older than two hours is treated as left over and removed. If it was
                // written at 09:00 and is read at 11:30, the cutoff is 09:30, so the marker is
                // deleted; read at 10:30, the cutoff is 08:30, so it stays and IsContentUpdating
                // becomes true.
                if(lastInfoFile != null && lastInfoFile < DateTime.Now.AddHours(-2))
                {
                    // If deletion fails the exception is swallowed, and IsContentUpdating keeps
                    // whatever value the new profile started with.
                    try
                    {
                        File.Delete(returnVal.ContentUpdateProcessingFile);
                        returnVal.IsContentUpdating = false;
                    }
                    catch (IOException)
                    {
                        //this could be an issue....so force the update to run? It may get skipped
                    }
                    catch (Exception ex) when (ex is ArgumentException || ex is ArgumentNullException || ex is DirectoryNotFoundException || ex is NotSupportedException || ex is PathTooLongException || ex is UnauthorizedAccessException)
                    {
                    }
                }
                else
                {
                    returnVal.IsContentUpdating = true;
                }
            }

            return returnVal;
        }


        /// <summary>
        /// Parses the first line of revision.txt as an integer. A missing file, a line that does
        /// not parse or any exception leaves the result at 0, and exceptions are also recorded to
        /// Crashlytics.
        /// </summary>
        private Int32 GetRevisionNumber(string xmlDataLocation)
        {
            Int32 revisionNumber = 0;

            string file = Path.Combine(xmlDataLocation, "revision.txt");

            try
            {
                if (File.Exists(file))
                {
                     // FileShare.ReadWrite lets the file be opened even while another handle is
                     // reading or writing it.
                     using (FileStream fileStream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                     {
                         using (StreamReader reader = new StreamReader(fileStream, Encoding.UTF8))
                         {
                             Int32.TryParse(reader.ReadLine(), out revisionNumber);
                         }
                     }
                 }
             }
             catch(Exception ex)
             {
                 CrossFirebaseCrashlytics.Current.RecordException(ex);
             }

            return revisionNumber;
        }
    }
}
