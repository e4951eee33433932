/*
 * Runs as a periodic background job with the same preference and Wi-Fi gate, and the same delayed
 * BeginUpdate pattern, as the account and content services. When the gate passes,
 * PushNotificationsServiceUpdating is set and a one-second timer task decides whether to raise
 * BeginUpdate. The guarded block then runs before the finally clears the flag.
 */
using System;
using Renvedor.MobileApplicationV3.Models;
using Matcha.BackgroundService;
using System.Threading;
using System.Threading.Tasks;

namespace Renvedor.MobileApplicationV3.Services
{
    public class PushNotificationsUpdateService : IPeriodicTask
    {
        public PushNotificationsUpdateService(int minutes)
        {
            Interval = TimeSpan.FromMinutes(minutes);
        }

        public TimeSpan Interval { get; set; }

        protected bool _updating;
        public bool PushNotificationsServiceUpdating { get; set; }
        private readonly string _logTag = "PushNotificationsService";

        public event EventHandler<UpdatingEventArgs> BeginUpdate = delegate { };
        public event EventHandler<UpdatingEventArgs> EndUpdate = delegate { };

        public async Task<bool> StartJob()
        {
            DeviceProfile deviceProfile = RenvedorApp.Current.GetDeviceProfile();
            ContentProfile contentProfile = RenvedorApp.Current.GetContentProfile();
            ContentBLL contentBLL = new ContentBLL(deviceProfile, contentProfile);

            bool canUpdateData = false;

            // Allowed only when preferences are available and either Wi-Fi-only updates are off or
            // Wi-Fi is connected.
            if (contentProfile.IsPreferencesAvailable)
            {
                RenvedorApp.Current.Preferences.UpdateContentProfile(contentProfile);
                bool wifiOnlyUpdates = await RenvedorApp.Current.Preferences.WifiOnlyUpdates();
                if (wifiOnlyUpdates)
                {
                    if (deviceProfile.IsWifiConnected)
                    {
                        canUpdateData = true;
                    }
                }
                else
                {
                    canUpdateData = true;
                }
            }

            if (canUpdateData)
            {
                //If update is taking longer than 1 second then display a message to show the app is syncing data
                PushNotificationsServiceUpdating = true;

                // Not awaited; raises BeginUpdate after one second only if the flag is still set,
                // which depends on how long the guarded block takes.
                new Task(() =>
                {
                    Thread.Sleep(1000);
                    if (PushNotificationsServiceUpdating)
                    {
                        this.BeginUpdate?.Invoke(this, new UpdatingEventArgs { Message = "Push Notifications Updated", Success = true });
                    }
                }).Start();

                // The guarded block only constructs PushNotificationsBLL; if that constructor
                // throws, EndUpdate is raised with Success false.
                try
                {
                    PushNotificationsBLL accountBLL = new PushNotificationsBLL(deviceProfile, contentProfile);
                }
                catch (Exception)
                {
                    this.EndUpdate?.Invoke(this, new UpdatingEventArgs { Message = "Push Notifications Update Failed", Success = false });
                }
                finally
                {
                    PushNotificationsServiceUpdating = false;
                }
            }

            // Returns true on every path through this method.
            return true;
        }
    }
}
