/*
 * Downloads campground content from the content service and saves it on the device. Each network
 * method builds a new ContentApiBLL from the device profile and the configured base URL, then
 * reduces the response to a single value, or to null when the response is missing or unsuccessful.
 * UpdateContent chooses between an incremental fetch by the stored revision and a full fetch,
 * passes the bytes to the supplied updater factory, and then clears the campground cache.
 * CampgroundContentSanityCheck separately fetches per-campground XML files that are missing from
 * disk and reports whether any were restored.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Renvedor.MobileApplicationV3.Models.Rest;
using System.IO;
using Renvedor.MobileApplicationV3.Helpers;

namespace Renvedor.MobileApplicationV3.Models
{
    public class ContentBLL
    {
        private DeviceProfile _deviceProfile;
        private ContentProfile _contentProfile;

        public ContentBLL(DeviceProfile deviceProfile, 
            ContentProfile contentProfile)
        {
            _deviceProfile = deviceProfile;
            _contentProfile = contentProfile;
        }

        public async Task FirstRunAsync()
        {
            // Core data is extracted only while the campgrounds XML directory does not exist, so
            // calls after a successful extraction do nothing.
            if (!Directory.Exists(_contentProfile.CampgroundsXmlLocation))
            {
                ContentUpdaterFactory contentUpdateFactory = new ContentUpdaterFactory(_deviceProfile, _contentProfile);
                await contentUpdateFactory.ExtractCoreDataAsync();
            }
        }

        public async Task<Int64?> GetCurrentRevision()
        {
            ContentApiBLL client = new ContentApiBLL(_deviceProfile, null, AppSettings.ContentServicesBaseUrl);
            var revisionResponse = await client.GetCurrentRevision();

            // A null response and an unsuccessful one both yield null; the revision is returned
            // only when Success is true.
            return revisionResponse?.Success == true ? (Int64?)revisionResponse.Revision : null;
        }

        public async Task<DateTime?> GetRevisionDate(Int64 revision)
        {
            ContentApiBLL client = new ContentApiBLL(_deviceProfile, null, AppSettings.ContentServicesBaseUrl);
            var revisionResponse = await client.GetRevisionDate(revision);

            if (revisionResponse?.Success == true)
                return revisionResponse.RevisionDate;
            else
                return null;
        }

        /// <summary>
        /// Asks the service for updates since the given revision; a null response gives null data.
        /// </summary>
        public async Task<byte[]> GetContent(Int64 currentRevision)
        {
            ContentApiBLL client = new ContentApiBLL(_deviceProfile, null, AppSettings.ContentServicesBaseUrl);
            var campgroundResponse = await client.GetCampgroundContentUpdatesByRevision(currentRevision);

            return campgroundResponse?.Data;
        }

        public async Task<byte[]> GetContent()
        {
            ContentApiBLL client = new ContentApiBLL(_deviceProfile, null, AppSettings.ContentServicesBaseUrl);
            var campgroundResponse = await client.GetContent();

            return campgroundResponse?.Data;
        }

        public async Task<ContentUpdateResults> UpdateContent(IContentUpdaterFactory contentUpdateFactory, Boolean overrideDateCheck)
        {
            ContentUpdateResults updateResults = new ContentUpdateResults();
            
            // Unless overridden, the update runs only when the last update is more than three
            // hours old: last updated at 10:00 and now 13:30 proceeds, while 12:00 skips and
            // returns empty default results.
            if (overrideDateCheck || (_contentProfile.DateLastUpdated < DateTime.Now.AddHours(-3)))
            {
                Console.WriteLine("Start the update process");
                Byte[] updateData;
                // A positive stored revision requests only the changes since that revision; zero
                // or a negative value falls back to downloading the full content.
                if (_contentProfile != null && _contentProfile.Revision > 0)
                {
                    Console.WriteLine("Update revision {0}", _contentProfile.Revision);
                    updateData = await GetContent(_contentProfile.Revision);
                }
                else
                {
                    Console.WriteLine("Update revision 0");
                    updateData = await GetContent();
                }

                // With no data, updateResults stays the default instance created at the start of
                // the method.
                if(updateData != null)
                { 
                    updateResults = await contentUpdateFactory.SaveCampgroundData(updateData);
                }

                // The cache is cleared whenever the update branch runs, even if no data arrived or
                // nothing was saved.
                CampgroundsBLL.ClearCampgroundCache();
            }

            return updateResults;
        }

        public async Task<Boolean> CampgroundContentSanityCheck()
        {
            int fileUpdatedCount = 0;
            CampgroundsBLL campgroundsBLL = new CampgroundsBLL(_contentProfile);
            List<Campground> campgrounds = await campgroundsBLL.GetCampgroundsAsync(false).ConfigureAwait(false);
            ContentApiBLL client = new ContentApiBLL(_deviceProfile, null, AppSettings.ContentServicesBaseUrl);
            ContentUpdaterFactory contentUpdateFactory = new ContentUpdaterFactory(_deviceProfile, _contentProfile);

            foreach (var campground in campgrounds)
            {
                // The file name is the campground ID zero-padded to five digits, so ID 42 maps to
                // 00042.xml.
                string file = Path.Combine(_contentProfile.CampgroundXmlLocation, campground.CampgroundID.ToString("D5") + ".xml");
                if (!File.Exists(file))
                {
                    
                    //the content file does not exit, so get it
                    try
                    {
                   
                        var contentresponse = await client.GetCampgroundContent(campground.CampgroundID);

                        if (contentresponse?.Success == true)
                        {
                            ContentUpdateResults updateResults = await contentUpdateFactory.SaveCampgroundData(contentresponse.Data);

                            // Only saves that report ContentUpdated count toward the restored
                            // total.
                            if (updateResults.ContentUpdated)
                            {
                                fileUpdatedCount++;
                            }
                        }
                    }
                    catch (Exception e )
                    {
                        // A failure for one campground is logged and the loop moves on to the
                        // next, so one bad download does not stop the check.
                        Console.WriteLine(e.Message);
                    }

                  }
            }

            if (fileUpdatedCount > 0)
            {
                 
                var logMessage = "Updated missing campground XML files: Count - " + fileUpdatedCount.ToString();
                var loggedInUserId = await RenvedorApp.Current.Preferences.LoggedInUserID().ConfigureAwait(false);

                // A null logged-in user ID is sent as an empty string.
                AnalyticsHelper.AddInfoEvent(logMessage, null, loggedInUserId ?? "");
            }

            // Returns true only when at least one missing file was restored.
            return (fileUpdatedCount > 0);
        }
    }
}
