/*
 * Unpacks downloaded campground content into the app's XML data store, and on first run seeds that
 * store from files packaged with the app. SaveCampgroundData writes the archive bytes to a temp
 * zip, extracts them to a temp folder, reads which campgrounds changed, then merges the temp
 * folder into the live XML folder. A static semaphore makes saves run one at a time across all
 * instances. ExtractCoreDataAsync builds the folder tree and copies the bundled master files and
 * per-campground files, guarded by a marker file that exists only while the copy runs. Copies go
 * through CopyAssetFileAsync, which never overwrites a file that already exists, so seeding only
 * fills gaps.
 */
using FFImageLoading;
using Renvedor.Mobile.Helpers;
using Plugin.FirebaseCrashlytics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Xamarin.Essentials;

namespace Renvedor.MobileApplicationV3.Models
{
    public class ContentUpdaterFactory : IContentUpdaterFactory
    {
        private DeviceProfile _deviceProfile;
        private ContentProfile _contentProfile;

        public ContentUpdaterFactory(DeviceProfile deviceProfile, ContentProfile contentProfile)
        {
            _deviceProfile = deviceProfile;
            _contentProfile = contentProfile;
        }

        #region SaveCampgroundData
        /// <summary>
        /// Static with a count of one, so only one SaveCampgroundData call in the process works on
        /// the temp zip and XML folders at a time, even across factory instances.
        /// </summary>
        private static SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Returns ContentUpdated false with an empty list for null or empty input, and also when
        /// extraction or merging throws. Exceptions from writing the zip are not caught here; they
        /// propagate after the semaphore is released.
        /// </summary>
        public async Task<ContentUpdateResults> SaveCampgroundData(byte[] campgroundData)
        {
            var updateResults = new ContentUpdateResults
            {
                CampgroundsUpdated = new List<int>(),
                ContentUpdated = false
            };

            if (campgroundData == null || campgroundData.Length == 0)
            {
                return updateResults;
            }

            // Acquired before the try, so the finally block releases only a slot this call
            // actually holds.
            await semaphoreSlim.WaitAsync();
            try
            {
                // save the content to a zip file in the cache
                File.WriteAllBytes(_contentProfile.TempZipFile, campgroundData);

                if (File.Exists(_contentProfile.TempZipFile))
                {
                    try
                    {
                        // extract the zip file to the xml data directory
                        ZipHelper.ExtractAllTo(_contentProfile.TempZipFile, _contentProfile.XmlTempDataLocation);

                        // The changed campgrounds are read from the extracted CampgroundXml folder
                        // before the merge, while the temp folder still holds this archive's
                        // files.
                        updateResults.CampgroundsUpdated = DirectoryHelper.GetCampgroundUpdateList(Path.Combine(_contentProfile.XmlTempDataLocation, "CampgroundXml"));

                        // Merging happens only after the update list is built; the temp zip is
                        // deleted only after the merge succeeds.
                        DirectoryHelper.MergeDirectories(_contentProfile.XmlTempDataLocation, _contentProfile.XmlDataLocation);

                        //Delete the content file
                        File.Delete(_contentProfile.TempZipFile);

                        // Set last, so it is true only when extraction, merge and cleanup all
                        // completed without throwing.
                        updateResults.ContentUpdated = true;
                    }
                    catch (Exception ex)
                    {
                        CrossFirebaseCrashlytics.Current.RecordException(ex);

                        updateResults.ErrorMessage = "Content failed to update!";
                        updateResults.Exception = ex.Message;
                        updateResults.ContentUpdated = false;
                        // The list is reset so that a failure partway through never reports
                        // campgrounds as updated.
                        updateResults.CampgroundsUpdated = new List<int>();
                    }
                }
            }
            finally
            {
                semaphoreSlim.Release();
            }

            return updateResults;
        }
        #endregion

        #region ExtractCoreDataAsync
        /// <summary>
        /// Creates the app data, XML and campground XML folders if needed, then copies the packaged
        /// XML assets unless the processing marker file already exists.
        /// </summary>
        public async Task ExtractCoreDataAsync()
        {
            if (!Directory.Exists(_contentProfile.AppDataLocation))
                Directory.CreateDirectory(_contentProfile.AppDataLocation);

            if (!Directory.Exists(_contentProfile.XmlDataLocation))
                Directory.CreateDirectory(_contentProfile.XmlDataLocation);

            if (!Directory.Exists(_contentProfile.CampgroundXmlLocation))
                Directory.CreateDirectory(_contentProfile.CampgroundXmlLocation);

            if (!File.Exists(_contentProfile.XmlDataProcessingFile))
            {
                // The marker is created empty, and its handle is disposed at once so the finally
                // block can delete it.
                using (File.Create(_contentProfile.XmlDataProcessingFile)) { }

                try
                {
                    var campgroundBll = new CampgroundsBLL(_contentProfile);

                    var allCampgrounds = new List<string>();

                    #region Copy All Base Xml Files

                    var campgroundXmlLocation = Path.Combine(_contentProfile.DefaultAssetLocation, @"CampgroundXml");

                    using (var stream = await FileSystem.OpenAppPackageFileAsync(Path.Combine(_contentProfile.DefaultAssetLocation, @"Campgrounds.xml")))
                    {
                        var xmlDocument = XDocument.Load(stream);

                        // Each campground id is trimmed, parsed as an int and padded to five
                        // digits, e.g. " 42 " becomes "00042" and the file copied is 00042.xml. A
                        // non-numeric id throws before any file is copied, landing in the outer
                        // catch.
                        allCampgrounds = xmlDocument.Elements("campgrounds").Elements("campground")
                            .Select(x => Convert.ToInt32(x.Element("id").Value.Trim()).ToString("D5"))
                            .ToList();
                    }
                    await CopyAssetFileAsync(Path.Combine(_contentProfile.DefaultAssetLocation, @"Campgrounds.xml"), Path.Combine(_contentProfile.XmlDataLocation, @"Campgrounds.xml"));

                    await CopyAssetFileAsync(Path.Combine(_contentProfile.DefaultAssetLocation, @"CampgroundReviewSummaries.xml"), Path.Combine(_contentProfile.XmlDataLocation, @"CampgroundReviewSummaries.xml"));

                    await CopyAssetFileAsync(Path.Combine(_contentProfile.DefaultAssetLocation, @"CampgroundsUpdated.xml"), Path.Combine(_contentProfile.XmlDataLocation, @"CampgroundsUpdated.xml"));

                    await CopyAssetFileAsync(Path.Combine(_contentProfile.DefaultAssetLocation, @"StateProvinces.xml"), Path.Combine(_contentProfile.XmlDataLocation, @"StateProvinces.xml"));

                    await CopyAssetFileAsync(Path.Combine(_contentProfile.DefaultAssetLocation, @"revision.txt"), Path.Combine(_contentProfile.XmlDataLocation, @"revision.txt"));

                    Console.WriteLine("Campground Count: " + allCampgrounds.Count.ToString());



                    // Each file has its own try, so a missing or failing asset is logged and the
                    // loop moves on to the next campground.
                    foreach (var c in allCampgrounds)
                    {
                        var campgroundXmlFile = c + ".xml";

                        try
                        {
                            await CopyAssetFileAsync(Path.Combine(campgroundXmlLocation, campgroundXmlFile), Path.Combine(_contentProfile.CampgroundXmlLocation, campgroundXmlFile));
                        }
                        catch (Exception ex)
                        {
                            CrossFirebaseCrashlytics.Current.Log("Error copying assest file: " + campgroundXmlFile);
                            CrossFirebaseCrashlytics.Current.RecordException(ex);
                            Console.WriteLine("ERROR: " + ex.Message);
                        }
                    }

                    #endregion
                }
                catch (Exception ex)
                {
                    CrossFirebaseCrashlytics.Current.RecordException(ex);
                }
                finally
                {
                    // The marker is always removed, so a later call runs the copy again; because
                    // existing files are skipped, a rerun only adds files that are still missing.
                    if (File.Exists(_contentProfile.XmlDataProcessingFile))
                    {
                        File.Delete(_contentProfile.XmlDataProcessingFile);
                    }
                }
            }
        }
        #endregion

        #region CopyAssetFileAsync
        /// <summary>
        /// Does nothing when the destination exists, so updated content merged earlier is never
        /// replaced by the packaged version.
        /// </summary>
        private async Task CopyAssetFileAsync(string assetPath, string destinationPath)
        {
            if (!File.Exists(destinationPath))
            {
                using (var stream = await FileSystem.OpenAppPackageFileAsync(assetPath))
                using (var createdFile = File.Create(destinationPath))
                {
                    // The copy itself is synchronous; only opening the package file is awaited.
                    stream.CopyTo(createdFile);
                    Console.WriteLine("COPIED: " + destinationPath);
                }
            }
        }
        #endregion
    }
}
