/*
 * Runs as a periodic background job that downloads new content when the server's revision is ahead
 * of the local one, then refreshes notifications from the update results. StartJob checks the
 * revision and applies the same preference and Wi-Fi gate as the other update services. It keeps a
 * marker file in place for the duration of the update. ContentUpdating and a one-second timer task
 * decide whether BeginUpdate is raised. EndUpdate reports whether content changed, stayed the same
 * or the update failed, and exceptions are recorded in Crashlytics.
 */
using System;
using Renvedor.MobileApplicationV3.Models;
using Matcha.BackgroundService;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using Plugin.FirebaseCrashlytics;

namespace Renvedor.MobileApplicationV3.Services
{
    public class ContentUpdateService : IPeriodicTask
    {
        public ContentUpdateService(int minutes)
        {
            Interval = TimeSpan.FromMinutes(minutes);
        }

        public TimeSpan Interval { get; set; }

        protected bool _updating;
        public bool ContentUpdating { get; set; }
        private readonly string _logTag = "ContentUpdateService";

        public event EventHandler<UpdatingEventArgs> BeginUpdate = delegate { };
        public event EventHandler<UpdatingEventArgs> EndUpdate = delegate { };

        public async Task<bool> StartJob()
        {
            DeviceProfile deviceProfile = RenvedorApp.Current.GetDeviceProfile();
            ContentProfile contentProfile = RenvedorApp.Current.GetContentProfile();
            ContentBLL contentBLL = new ContentBLL(deviceProfile, contentProfile);

            // Awaited outside any try, so an exception here reaches the caller of StartJob; a null
            // revision skips the whole job.
            long? serverRevision = await contentBLL.GetCurrentRevision();
            if (serverRevision != null)
            {
                // Only a strictly newer revision proceeds: a server revision of 42 with a local
                // one of 41 downloads, while equal values do nothing.
                if (serverRevision > contentProfile.Revision)
                {
                    bool downloadData = false;

                    // Download is allowed only when preferences are available and either
                    // Wi-Fi-only updates are off or Wi-Fi is connected.
                    if (contentProfile.IsPreferencesAvailable)
                    {
                        RenvedorApp.Current.Preferences.UpdateContentProfile(contentProfile);
                        bool wifiOnlyUpdates = await RenvedorApp.Current.Preferences.WifiOnlyUpdates();
                        if (wifiOnlyUpdates)
                        {
                            if (deviceProfile.IsWifiConnected)
                            {
                                downloadData = true;
                            }
                        }
                        else
                        {
                            downloadData = true;
                        }
                    }

                    if (downloadData)
                    {
                        //If update is taking longer than 1 second then display a message to show the app is syncing data
                        ContentUpdating = true;

                        // Any old marker file is removed and a fresh empty one is created, so the
                        // marker exists while this update runs; a failed delete is recorded and a
                        // failed create is ignored.
                        if (File.Exists(contentProfile.ContentUpdateProcessingFile))
                        {
                            try
                            {
                                File.Delete(contentProfile.ContentUpdateProcessingFile);
                            }
                            catch (Exception exc)
                            {
                                CrossFirebaseCrashlytics.Current.RecordException(exc);
                            }
                        }
                        try
                        {
                            using (File.Create(contentProfile.ContentUpdateProcessingFile)) { }
                        }
                        catch { }

                        // Not awaited; after one second it raises BeginUpdate only if
                        // ContentUpdating has not yet been cleared.
                        new Task(() =>
                        {
                            Thread.Sleep(1000);
                            if (ContentUpdating)
                            {
                                this.BeginUpdate?.Invoke(this, new UpdatingEventArgs { Message = "Content Updated" });
                            }
                        }).Start();

                        try
                        {
                            NotificationsBLL notificationBLL = new NotificationsBLL(deviceProfile, contentProfile);

                            ContentUpdateResults updateResults = await contentBLL.UpdateContent(new ContentUpdaterFactory(deviceProfile, contentProfile), true);
                            // Notifications are refreshed only when results exist and report that
                            // content actually changed.
                            if (updateResults != null && updateResults.ContentUpdated == true)
                            {
                                await notificationBLL.UpdateNotificationsAsync(new NotificationUpdaterFactory(contentProfile, deviceProfile, updateResults));
                            }

                            // Cleared before the marker is deleted and the end event is raised, so
                            // from here on the delayed task no longer raises BeginUpdate.
                            ContentUpdating = false;

                            try
                            {
                                File.Delete(contentProfile.ContentUpdateProcessingFile);
                            }
                            catch { }

                            // The prompt date is stamped whenever the update completes without
                            // throwing, whether or not content changed.
                            await RenvedorApp.Current.Preferences.DateLastShownContentUpdatePrompt(DateTime.Now);

                            if (updateResults != null && updateResults.ContentUpdated == true)
                            {
                                this.EndUpdate?.Invoke(this, new UpdatingEventArgs { Message = "Content Updated" });
                            }
                            else
                            {
                                this.EndUpdate?.Invoke(this, new UpdatingEventArgs { Message = "Content Not Updated" });
                            }
                        }
                        catch (Exception exc)
                        {
                            // This path does not delete the marker file or clear ContentUpdating;
                            // the exception is recorded before EndUpdate reports the failure.
                            CrossFirebaseCrashlytics.Current.RecordException(exc);
                            this.EndUpdate?.Invoke(this, new UpdatingEventArgs { Message = "Content Update Failed" });
                        }
                    }
                }
            }

            return true;
        }
    }
}
