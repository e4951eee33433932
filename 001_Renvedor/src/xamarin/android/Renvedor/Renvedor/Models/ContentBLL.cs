/*
 * Downloads campground content from a web service for one device and hands it to an updater
 * factory to be saved. Device and content profiles are set once at construction, given directly or
 * built by factories, and every call reads them. Each service call opens and disposes its own
 * ContentServices client with a timeout from AppSettings and sends the device's ApiKey and
 * DeviceID. UpdateContent chooses between a full download and a by-revision download, then saves
 * the bytes and clears the CampgroundsBLL cache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Renvedor.ContentServices;
using Renvedor.Mobile.Helpers;

namespace Renvedor.Mobile.Models
{
    public class ContentBLL
    {
        private DeviceProfile _dpProfile;
        private ContentProfile _cpProfile;

        public ContentBLL(DeviceProfile dpProfile, ContentProfile cpProfile)
        {
            _dpProfile = dpProfile;
            _cpProfile = cpProfile;
        }

        /// <summary>
        /// Each factory's Construct is called exactly once, here; later calls reuse the resulting
        /// profiles.
        /// </summary>
        public ContentBLL(IDeviceProfileFactory dpProfileFactory, IContentProfileFactory cpProfileFactory)
        {
            this._dpProfile = dpProfileFactory.Construct();
            this._cpProfile = cpProfileFactory.Construct();
        }

        public long GetCurrentRevision()
        {
            long iTemp = 0;
            using (var cs = new ContentServices.ContentServices()) {
                cs.Timeout = AppSettings.WebServiceTimeout;
                iTemp = cs.GetCurrentRevision(this._dpProfile.ApiKey, this._dpProfile.DeviceID);
            }
            return iTemp;
        }

        /// <summary>
        /// Full content download as XML, used when no earlier revision is recorded; it uses the
        /// longer content timeout rather than the revision-check timeout.
        /// </summary>
        public Byte[] GetContent()
        {
            Byte[] tmp = null;
            using (var cs = new ContentServices.ContentServices()) {
                cs.Timeout = AppSettings.WebServiceContentTimeout;
                tmp = cs.GetContent(this._dpProfile.ApiKey, this._dpProfile.DeviceID, "xml");
            }
            return tmp;
        }

        /// <summary>
        /// Requests campground updates as XML, passing the content profile's stored Revision to the
        /// service.
        /// </summary>
        public Byte[] GetContent(long lDeviceRevision)
        {
            Byte[] tmp = null;
            using (var cs = new ContentServices.ContentServices()) {
                cs.Timeout = AppSettings.WebServiceContentTimeout;
                tmp = cs.GetCampgroundContentUpdatesByRevision(this._dpProfile.ApiKey, this._dpProfile.DeviceID, this._cpProfile.Revision, "xml");
            }
            return tmp;
        }

        /// <summary>
        /// Extraction runs only when the CampgroundsXmlLocation directory is absent, so calls after
        /// the first extraction do nothing.
        /// </summary>
        public void FirstRun(IContentUpdaterFactory cufFactory)
        {
            if (!Directory.Exists(_cpProfile.CampgroundsXmlLocation))
            {
                ExtractCoreData(cufFactory);
            }
        }

        public void ExtractCoreData(IContentUpdaterFactory cufFactory)
        {
            cufFactory.ExtractCoreData();
        }

        /// <summary>
        /// If the six-hour window has not passed and no override is given, this returns a fresh
        /// default result. For example, with a last update at 10:00 and now 14:00, the limit is
        /// 08:00; 10:00 is not earlier, so no update runs.
        /// </summary>
        public ContentUpdateResults UpdateContent(IContentUpdaterFactory cufFactory, bool bOverrideDateCheck)
        {
            ContentUpdateResults cuResults = new ContentUpdateResults();
            List<int> lCampgroundUpdates = new List<int>();

            //Limit the content checks to once every 6 hours
            if (bOverrideDateCheck || this._cpProfile.DateLastUpdated < DateTime.Now.AddHours(-6))
            {
                Console.WriteLine("Start the update process");
                Byte[] tmp = null;

                // A positive Revision means earlier content exists, so only updates are fetched.
                // Zero or less falls back to a full download.
                if (this._cpProfile != null && this._cpProfile.Revision > 0)
                {
                    Console.WriteLine("Update revision {0}", this._cpProfile.Revision);
                    tmp = GetContent(this._cpProfile.Revision);
                }
                else
                {
                    Console.WriteLine("Update revision 0");
                    tmp = GetContent();
                }

                // A null download leaves the default result, but the cache below is still cleared.
                if (tmp != null)
                {
                    //Save content update data to files
                    cuResults = cufFactory.SaveCampgroundData(tmp);
                }

                //Clear CampgroundsBLL Cache in the event the app hasn't been restarted
                CampgroundsBLL.ClearCampgroundCache();
            }

            return cuResults;
        }

        /// <summary>
        /// Deletes the directory and everything under it; if the directory is missing, nothing
        /// happens.
        /// </summary>
        public void RemoveLegacyCampgroundData()
        {
            if (Directory.Exists(this._cpProfile.XmlDataLocation))
            {
                Directory.Delete(this._cpProfile.XmlDataLocation, true);
                System.Console.WriteLine("Campground data deleted from legacy location: {0}", this._cpProfile.XmlDataLocation);
            }
        }

    }
}
