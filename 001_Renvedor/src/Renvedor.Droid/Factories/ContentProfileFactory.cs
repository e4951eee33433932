/*
 * Builds a ContentProfile of file locations, mostly under the app's Personal folder, and reads
 * current content state from disk: revision number, whether campground data exists, last update
 * time and whether an extraction is running. DefaultAssetLocation and DefaultZipFile are relative
 * paths inside the app assets. Every other path is absolute.
 */
using System;
using System.IO;
using System.Xml.Serialization;

using Renvedor.Mobile.Models;

namespace Renvedor.Mobile.AL.Factories
{
	public class ContentProfileFactory : IContentProfileFactory
	{
		public ContentProfile Construct()
		{
			ContentProfile profile = new ContentProfile();

			//Database
			profile.SqlLiteLocation = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "AppData/sqlite.db");

			//Zip File
			profile.DefaultAssetLocation = "AppData/Xml";
			profile.DefaultZipFile = Path.Combine(profile.DefaultAssetLocation, "Xml.zip");
			profile.DataLocation = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			profile.TempZipFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Xml.zip");
			profile.AppDataLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "AppData");
			profile.XmlDataLocation = Path.Combine(profile.AppDataLocation, "Xml");
			profile.XmlTempDataLocation = Path.Combine(profile.AppDataLocation, "TempXml");
			profile.CampgroundXmlLocation = Path.Combine(profile.XmlDataLocation, "CampgroundXml");
			profile.CampgroundsXmlLocation = Path.Combine(profile.XmlDataLocation, "Campgrounds.xml");
			profile.CampgroundsUpdatedXmlLocation = Path.Combine(profile.XmlDataLocation, "CampgroundsUpdated.xml");
			profile.CampgroundReviewSummariesXmlLocation = Path.Combine(profile.XmlDataLocation, "CampgroundReviewSummaries.xml");
			// The revision is read from the live XML folder, so it is 0 until revision.txt has
			// been copied there.
			profile.Revision = GetRevisionNumber(profile.XmlDataLocation);
			profile.XmlDataProcessingFile = Path.Combine(profile.AppDataLocation, "xmlextract.txt");
			profile.IsDataAvailable = Directory.Exists(profile.CampgroundXmlLocation);
			profile.IsPreferencesAvailable = File.Exists(profile.SqlLiteLocation);

			if (profile.IsDataAvailable)
            {
				// FileInfo does not check that the file exists, so a missing revision.txt gives
				// the framework's default file time instead of an exception.
				FileInfo infoCampgrounds = new FileInfo(Path.Combine(profile.XmlDataLocation, "revision.txt"));
				if (infoCampgrounds != null)
				{
					profile.DateLastUpdated = infoCampgrounds.LastWriteTime;
				}
			}

			// The marker file is created and deleted by ContentUpdaterFactory.ExtractCoreData
			// around its copy, so a half-copied folder is not reported as usable.
			if (File.Exists(profile.XmlDataProcessingFile))
            {
				profile.IsDataExtracting = true;
				profile.IsDataAvailable = false;
            }


			return profile;
		}

		/// <summary>
		/// Only the first line is parsed. For example, "42" gives 42, while "42abc", an empty file,
		/// a missing file or a read error all give 0.
		/// </summary>
		private int GetRevisionNumber(string sXmlDataLocation)
		{
			int iValue = 0;
			string sFilename = Path.Combine(sXmlDataLocation, "revision.txt");
			try 
			{
				if (File.Exists(sFilename))
				{
					using (StreamReader srReader = new StreamReader(sFilename))
					{
                        int.TryParse(srReader.ReadLine(), out iValue);
					}
				}
			}
			catch (Exception exError) 
			{
			}
           

			return iValue;
		}

	}
}
