/*
 * Copies campground XML content onto the device, either from a downloaded zip or from the assets
 * packaged with the app on first launch. A downloaded zip is written to a temp file, extracted to
 * a temp folder, scanned for the campground IDs it contains and merged into the live XML folder.
 * Core extraction creates the folder chain, copies fixed top-level files and every campground
 * asset, and keeps a marker file present only while copying. Every path comes from the
 * ContentProfile built in the constructor.
 */
using System;
using System.IO;
using Android.Content;
using Android.Util;
using Android.Support.V4.Content;
using Renvedor.Mobile.Helpers;
using System.Collections.Generic;

using Renvedor.Mobile.Models;

namespace Renvedor.Mobile.AL.Factories
{
	public class ContentUpdaterFactory : IContentUpdaterFactory
	{
		const int _BUFFER_SIZE = 4096;

		Context _cContext;
		DeviceProfile _dpProfile;
		ContentProfile _cpProfile;

		public ContentUpdaterFactory(Context cContext)
		{
			_dpProfile = (new DeviceProfileFactory()).Construct();
			_cpProfile = (new ContentProfileFactory()).Construct();
			_cContext = cContext;

		}

		/// <summary>
		/// The result always carries a non-null CampgroundsUpdated list. ContentUpdated becomes
		/// true only when extract, scan, merge and temp-zip delete all succeed. Any exception
		/// resets the list to empty, so callers never act on a partial list. On failure the temp
		/// zip is left in place, and the next call overwrites it with WriteAllBytes.
		/// </summary>
		public ContentUpdateResults SaveCampgroundData(byte[] bCampgroundData)
		{
			//Save Byte Stream to disk
			ContentUpdateResults curResults = new ContentUpdateResults();
			curResults.CampgroundsUpdated = new List<int>();
			File.WriteAllBytes(_cpProfile.TempZipFile, bCampgroundData);
			curResults.ContentUpdated = false;
			if (File.Exists(_cpProfile.TempZipFile))
			{
				try
				{
                    ZipHelper.ExtractAllTo(_cpProfile.TempZipFile, _cpProfile.XmlTempDataLocation);

                    // The IDs are read from the temp folder, so this must run after extraction and
                    // before the merge.
                    curResults.CampgroundsUpdated = DirectoryHelper.GetCampgroundUpdateList(Path.Combine(_cpProfile.XmlTempDataLocation, "CampgroundXml"));
					DirectoryHelper.MergeDirectories(_cpProfile.XmlTempDataLocation, _cpProfile.XmlDataLocation);

					File.Delete(_cpProfile.TempZipFile);
					curResults.ContentUpdated = true;

                }
				catch (Exception exError)
				{
					curResults.ContentUpdated = false;
					curResults.CampgroundsUpdated = new List<int>();
				}
			}

			return curResults;
		}


		/// <summary>
		/// The marker file at XmlDataProcessingFile exists only during a copy, and
		/// ContentProfileFactory reads it as "extracting, data not available". While the marker
		/// exists, this method does nothing. An exception in the outer block deletes the marker so
		/// a later call can try again.
		/// </summary>
		public void ExtractCoreData()
		{
			if (!Directory.Exists(_cpProfile.AppDataLocation))
			{
				Directory.CreateDirectory(_cpProfile.AppDataLocation);
			}
			if (!Directory.Exists(_cpProfile.XmlDataLocation))
			{
				Directory.CreateDirectory(_cpProfile.XmlDataLocation);
			}
			if (!Directory.Exists(_cpProfile.CampgroundXmlLocation))
			{
				Directory.CreateDirectory(_cpProfile.CampgroundXmlLocation);
			}

			if (!File.Exists(_cpProfile.XmlDataProcessingFile))
			{

				// The empty using block creates the marker and closes its handle at once. Only the
				// file's presence matters.
				using (FileStream fsProcessingFile = File.Create(_cpProfile.XmlDataProcessingFile))
				{
				}
				try
				{
					//Get Campground Nodes
					string sCampgroundDataLocation = Path.Combine(_cpProfile.DefaultAssetLocation, "CampgroundXml");
					string[] sFiles = _cContext.Assets.List(sCampgroundDataLocation);
					System.Console.WriteLine("Campground Count: " + sFiles.Length);

					CopyAssetFile(Path.Combine(_cpProfile.DefaultAssetLocation, "Campgrounds.xml"), Path.Combine(_cpProfile.XmlDataLocation, "Campgrounds.xml"));
					CopyAssetFile(Path.Combine(_cpProfile.DefaultAssetLocation, "CampgroundReviewSummaries.xml"), Path.Combine(_cpProfile.XmlDataLocation, "CampgroundReviewSummaries.xml"));
					CopyAssetFile(Path.Combine(_cpProfile.DefaultAssetLocation, "CampgroundsUpdated.xml"), Path.Combine(_cpProfile.XmlDataLocation, "CampgroundsUpdated.xml"));
					CopyAssetFile(Path.Combine(_cpProfile.DefaultAssetLocation, "StateProvinces.xml"), Path.Combine(_cpProfile.XmlDataLocation, "StateProvinces.xml"));
					CopyAssetFile(Path.Combine(_cpProfile.DefaultAssetLocation, "revision.txt"), Path.Combine(_cpProfile.XmlDataLocation, "revision.txt"));

					// A per-file try keeps one unreadable asset from stopping the rest. The marker
					// is still removed once the loop ends.
					foreach (string sFile in sFiles)
					{
						try
						{
							CopyAssetFile(Path.Combine(sCampgroundDataLocation, sFile), Path.Combine(_cpProfile.CampgroundXmlLocation, sFile));
						}
						catch (Exception exError)
						{
							//We had a file with a read error - it can be any of the multiple assets that a campground requires
						}
					}

					File.Delete(_cpProfile.XmlDataProcessingFile);
				}
				catch (Exception exError)
				{
					//Something horrendous happened in extracting - clean up so we can do it again.
					if (File.Exists(_cpProfile.XmlDataProcessingFile))
					{
						File.Delete(_cpProfile.XmlDataProcessingFile);
					}
				}

			}
		}

		/// <summary>
		/// An existing destination is never overwritten, so a rerun after a partial copy only fills
		/// in the files that are missing.
		/// </summary>
		private void CopyAssetFile(string sAssetPath, string sDestinationPath)
		{
			if (!File.Exists(sDestinationPath))
			{
                using (Stream sStream = _cContext.Assets.Open(sAssetPath, Android.Content.Res.Access.Streaming))
                {
                    using (FileStream fsDestination = File.Create(sDestinationPath))
                    {
                        sStream.CopyTo(fsDestination);
                    }
                }
            }
		}

		/// <summary>
		/// Extraction goes through ContentBLL with a new updater only when Directory.Exists reports
		/// false for the CampgroundsXmlLocation path.
		/// </summary>
		public void FirstRun()
		{
			ContentBLL contentBLL = new ContentBLL(new DeviceProfileFactory(), new ContentProfileFactory());
			Renvedor.Mobile.Models.IContentUpdaterFactory updaterFactory = new ContentUpdaterFactory(_cContext);

			if (!Directory.Exists(_cpProfile.CampgroundsXmlLocation))
			{
				contentBLL.ExtractCoreData(updaterFactory);
			}

		}

	}
}
