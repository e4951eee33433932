/*
 * Runs as a Matcha periodic background job that refreshes the signed-in account's details and then
 * syncs favourite campgrounds, but only when network preferences allow it. StartJob first decides
 * from the content profile and the Wi-Fi preference whether any network work may run. It then sets
 * AccountUpdateServiceUpdating while the work runs. A one-second timer task reads that flag to
 * decide whether to raise BeginUpdate, so updates that finish quickly show no syncing message.
 * Exceptions from the work are caught and reported through EndUpdate.
 */
using System;
using Renvedor.MobileApplicationV3.Models;
using Matcha.BackgroundService;
using System.Threading;
using System.Threading.Tasks;

namespace Renvedor.MobileApplicationV3.Services
{
    public class AccountUpdateService : IPeriodicTask
    {
        public AccountUpdateService(int minutes)
        {
            Interval = TimeSpan.FromMinutes(minutes);
        }

        public TimeSpan Interval { get; set; }

        protected bool _updating;
        /// <summary>
        /// True from just before the account work starts until the finally block clears it; the
        /// delayed BeginUpdate task reads it.
        /// </summary>
        public bool AccountUpdateServiceUpdating { get; set; }
        private readonly string _logTag = "AccountUpdateService";

        /// <summary>
        /// Both events start with an empty handler, so they are never null even when nothing has
        /// subscribed.
        /// </summary>
        public event EventHandler<UpdatingEventArgs> BeginUpdate = delegate { };
        public event EventHandler<UpdatingEventArgs> EndUpdate = delegate { };

        public async Task<bool> StartJob()
        {
            DeviceProfile deviceProfile = RenvedorApp.Current.GetDeviceProfile();
            ContentProfile contentProfile = RenvedorApp.Current.GetContentProfile();
            ContentBLL contentBLL = new ContentBLL(deviceProfile, contentProfile);

            bool canUpdateData = false;

            // Work is allowed only when preferences are available and either Wi-Fi-only updates
            // are off or the device is on Wi-Fi.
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
                AccountUpdateServiceUpdating = true;

                // Started without being awaited, so StartJob continues at once; after one second
                // BeginUpdate fires only if the flag is still set.
                new Task(() =>
                {
                    Thread.Sleep(1000);
                    if (AccountUpdateServiceUpdating)
                    {
                        this.BeginUpdate?.Invoke(this, new UpdatingEventArgs { Message = "Account Updated", Success = true });
                    }
                }).Start();

                try
                {
                    AccountsBLL accountBLL = new AccountsBLL(deviceProfile, contentProfile);
                    string loggedInUserID = await RenvedorApp.Current.Preferences.LoggedInUserID();
                    string authToken = await RenvedorApp.Current.Preferences.AuthToken();
                    DateTime authTokenExpires = await RenvedorApp.Current.Preferences.AuthTokenExpires();

                    bool renewToken = await accountBLL.UpdateAccountDetailsAsync(loggedInUserID, authToken, authTokenExpires);
                    // Favourites are synced only when the account update returns true and the user
                    // ID read again afterwards is not blank.
                    if (renewToken)
                    {
                        string loggedInUser = await RenvedorApp.Current.Preferences.LoggedInUserID();
                        if (!string.IsNullOrWhiteSpace(loggedInUser))
                        {
                            await accountBLL.SyncFavoriteCampgrounds(loggedInUser);
                        }
                    }
                }
                catch (Exception)
                {
                    // EndUpdate is raised only from this failure path, with Success false.
                    this.EndUpdate?.Invoke(this, new UpdatingEventArgs { Message = "Account Update Failed", Success = false });
                }
                finally
                {
                    AccountUpdateServiceUpdating = false;
                }
            }

            return true;
        }
    }
}
