/*
 * Holds app-wide state as one shared instance: the preferences store, the active campground
 * filter, notifications waiting to be processed, and layout values that depend on font size.
 * InitializeApplication runs first-run setup for preferences and then for content, records one app
 * launch and marks the instance initialized, and it raises Initialized on every call. Sign-in
 * state comes from the stored user ID and token expiry, and GetUser builds the matching user with
 * its rewards accounts from preferences. AttemptToUpdateLocationAsync saves the device position at
 * most every 15 minutes unless forced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3
{
    public class RenvedorApp
    {
        /// <summary>
        /// The constructor is private, so this is the only instance.
        /// </summary>
        public static RenvedorApp Current { get; } = new RenvedorApp();

        public event EventHandler Initialized;

        public PreferencesBLL Preferences { get; }
        public bool IsInitialized { get; private set; }
        public CampgroundFilter CampgroundFilter { get; set; }
        public List<IDictionary<string, object>> NotificationsToProcess { get; } = new List<IDictionary<string, object>>();
        /// <summary>
        /// Rows grow from 110 to 140 when larger accessible fonts are in use.
        /// </summary>
        public int CampgroundListViewRowHeight => HasAccessibleFonts ? 140 : 110;
        /// <summary>
        /// The test is whether the platform's default label size is above 14.
        /// </summary>
        public bool HasAccessibleFonts => Device.GetNamedSize(NamedSize.Default, typeof(Label)) > 14;

        /// <summary>
        /// Each of these is looked up again through DependencyService on every access.
        /// </summary>
        public IMessageManager MessageManager => DependencyService.Get<IMessageManager>();
        public INotificationManager NotificationManager => DependencyService.Get<INotificationManager>();
        public IRemoteConfigManager RemoteConfigManager => DependencyService.Get<IRemoteConfigManager>();

        private RenvedorApp()
        {
            // Preferences is built once, from the content profile read at construction.
            Preferences = new PreferencesBLL(GetContentProfile());
        }

        public ContentProfile GetContentProfile()
        {
            return new ContentProfileFactory().Construct();
        }

        public DeviceProfile GetDeviceProfile()
        {
            return new DeviceProfileFactory().ConstructAsync();
        }

        public async Task InitializeApplication()
        {
            // The setup runs once per instance; later calls skip to the event.
            if (!IsInitialized)
            {
                var contentProfile = GetContentProfile();

                // Preferences are set up before content so the content step can use them.
                if (!contentProfile.IsPreferencesAvailable)
                {
                    await Preferences.FirstRunAsync();
                }

                if (!contentProfile.IsDataAvailable)
                {
                    await new ContentBLL(GetDeviceProfile(), contentProfile).FirstRunAsync();
                    // The profile is read again because the content first run changes it, so
                    // Preferences keeps the updated one.
                    Preferences.UpdateContentProfile(GetContentProfile());
                }

                await Preferences.IncrementAppLaunchCount();
                IsInitialized = true;
            }

            // Raised outside the check, so subscribers added after startup still get it on any
            // later call.
            Initialized?.Invoke(this, EventArgs.Empty);
        }

        public bool IsCampgroundFilterEmpty()
        {
            return FilterHelper.IsFilterEmpty(CampgroundFilter);
        }

        public async Task<bool> IsFirstRunComplete()
        {
            return await Preferences.IsFirstRunComplete();
        }

        public async Task<bool> IsAuthenticated(DeviceProfile deviceProfile, ContentProfile contentProfile)
        {
            var userId = await Preferences.LoggedInUserID();
            // Both tests must pass: a non-blank stored user ID and a token expiry later than now;
            // a blank ID skips the expiry read.
            return !string.IsNullOrWhiteSpace(userId) && await Preferences.AuthTokenExpires() > DateTime.Now;
        }

        public async Task<User> GetUser(DeviceProfile deviceProfile, ContentProfile contentProfile)
        {
            if (!await IsAuthenticated(deviceProfile, contentProfile))
            {
                return null;
            }

            var userId = await Preferences.LoggedInUserID();
            // IDs match without regard to case; if no stored user matches, null is returned.
            var user = (await Preferences.GetUserAccountsAsync()).FirstOrDefault(x => string.Equals(x.UserID, userId, StringComparison.OrdinalIgnoreCase));
            if (user != null)
            {
                var primaryVkrCardId = await Preferences.PrimaryVkrCardID();
                user.RewardsAccounts = (await Preferences.GetVkrAccountsAsync()).Where(x => string.Equals(x.UserID, userId, StringComparison.OrdinalIgnoreCase)).ToList();
                // The primary card is chosen when its number matches, else the first account, else
                // null; for example, accounts A1 and A2 with primary A2 give A2, and a primary
                // that matches none gives A1.
                user.CurrentRewardsAccount = user.RewardsAccounts.FirstOrDefault(x => x.AccountNumber == primaryVkrCardId) ?? user.RewardsAccounts.FirstOrDefault();
                user.CurrentRewardsAccountID = user.CurrentRewardsAccount?.AccountNumber;
            }

            return user;
        }

        public async Task AttemptToUpdateLocationAsync(DeviceProfile deviceProfile, ContentProfile contentProfile, bool forceUpdate)
        {
            // Returns early when location use is off, or when the last update is under 15 minutes
            // old and not forced; a last update at 10:00 skips a call at 10:10 but not at 10:20.
            if (!await Preferences.LocationUsageEnabled() || (!forceUpdate && await Preferences.DateLastUpdateLocation() > DateTime.Now.AddMinutes(-15)))
            {
                return;
            }

            try
            {
                // The cached fix is used first, and a fresh one is asked for only when there is
                // none.
                var location = await Geolocation.GetLastKnownLocationAsync() ?? await Geolocation.GetLocationAsync();
                if (location != null)
                {
                    await Preferences.LocationNearbyLatLong(new Position(location.Latitude, location.Longitude, 0));
                    // The time is stamped only after a position is saved, so a failed lookup
                    // leaves the next call free to try again.
                    await Preferences.DateLastUpdateLocation(DateTime.Now);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
