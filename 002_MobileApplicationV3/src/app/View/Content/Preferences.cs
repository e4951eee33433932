/*
 * Keeps the app's local SQLite state: a key/value store of typed settings, plus tables for
 * favorite, subscribed and recent campgrounds, recent searches, users, Vkr accounts, campground
 * filters, notifications and one search-availability filter. Each typed setting is a getter paired
 * with a same-named overload that takes the value, and both go through GetPropertyAsync and
 * SetPropertyAsync. Those two turn values into text in AppPreference rows keyed by the
 * PreferenceKeys member name. Table methods get a connection from GetDatabaseConnectionAsync and
 * wrap most reads and writes in AttemptAndRetry. They usually load a whole table and search it in
 * memory before inserting, updating or deleting. Favorites and notifications are soft-deleted with
 * a flag, other rows are removed outright, and GetHomePromptsItems reads several stored dates and
 * flags to choose which prompts to show.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Renvedor.Mobile.Helpers;
using Renvedor.MobileApplicationV3.Helpers;
using Renvedor.MobileApplicationV3.Models.Factories;
using Renvedor.MobileApplicationV3.Models.Objects;
using Renvedor.MobileApplicationV3.Models.Objects.Preferences;
using Renvedor.MobileApplicationV3.Models.Objects.SQLite;
using Renvedor.MobileApplicationV3.Resx;
using Renvedor.MobileApplicationV3.ViewModels;
using Plugin.FirebasePushNotification;
using SQLite;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Renvedor.MobileApplicationV3.Models
{
    /// <summary>
    /// Extends BaseDatabase, which supplies GetDatabaseConnectionAsync, InitializeTableAsync and
    /// AttemptAndRetry for all database access here; the class keeps no rows in memory between
    /// calls, so each method reads the current table contents.
    /// </summary>
    public class PreferencesBLL : BaseDatabase
    {
        /// <summary>
        /// Source of the data folder and database file paths used by FirstRunAsync, AlterTable and
        /// ColumnExistsInTable, and passed on to GetUser when building home prompts.
        /// </summary>
        private ContentProfile _contentProfile;

        #region Constructor

        /// <summary>
        /// Hands the same profile to BaseDatabase and keeps its own reference for the path-based
        /// methods below.
        /// </summary>
        public PreferencesBLL(ContentProfile contentProfile) : base(contentProfile)
        {
            _contentProfile = contentProfile;
        }

        #endregion

        /// <summary>
        /// Returns DateTime.MinValue when the key was never written or its stored text cannot be
        /// converted back to a DateTime.
        /// </summary>
        public async Task<DateTime> DateTimeLastAccountUpdate()
        {
            return await GetPropertyAsync(PreferenceKeys.DATE_LAST_ACCOUNT_UPDATE, DateTime.MinValue);
        }

        /// <summary>
        /// Like every setter here, the value is stored as text via Convert.ToString inside
        /// SetPropertyAsync, and the getter must be able to parse that same text back.
        /// </summary>
        public async Task DateTimeLastAccountUpdate(DateTime value)
        {
            await SetPropertyAsync(PreferenceKeys.DATE_LAST_ACCOUNT_UPDATE, value);
        }
        /// <summary>
        /// The DateTime.MinValue default makes a config that was never fetched compare as older
        /// than any cutoff date.
        /// </summary>
        public async Task<DateTime> DateTimeLastFetchedRemoteConfig()
        {
            return await GetPropertyAsync(PreferenceKeys.DATE_LAST_FETCH_REMOTE_CONFIG, DateTime.MinValue);
        }

        public async Task DateTimeLastFetchedRemoteConfig(DateTime value)
        {
            await SetPropertyAsync(PreferenceKeys.DATE_LAST_FETCH_REMOTE_CONFIG, value);
        }

        /// <summary>
        /// Reassigns only this class's field, which changes the paths used by the methods that read
        /// _contentProfile; it does not call into BaseDatabase.
        /// </summary>
        public void UpdateContentProfile(ContentProfile contentProfile)
        {
            _contentProfile = contentProfile;
        }

        /// <summary>
        /// Reads 0 until IncrementAppLaunchCount or the setter writes a value; GetHomePromptsItems
        /// requires it to be above 4 before offering the review prompt.
        /// </summary>
        public async Task<int> AppLaunchCount()
        {
            return await GetPropertyAsync(PreferenceKeys.APP_LAUNCH_COUNT, 0);
        }

        public async Task AppLaunchCount(int value)
        {
            await SetPropertyAsync(PreferenceKeys.APP_LAUNCH_COUNT, value);
        }

        /// <summary>
        /// Read, add one, write back, as separate awaits: a missing row reads as 0 and is saved as
        /// 1, and a stored 4 becomes 5, the first value the app-review check accepts.
        /// </summary>
        public async Task IncrementAppLaunchCount()
        {
            var value = await GetPropertyAsync(PreferenceKeys.APP_LAUNCH_COUNT, 0);
            value++;
            await SetPropertyAsync(PreferenceKeys.APP_LAUNCH_COUNT, value);
        }

        /// <summary>
        /// Gets or sets the Date that the app review prompt was last shown.
        /// </summary>
        public async Task<DateTime> DateLastShownAppReviewPrompt()
        {
            // GetHomePromptsItems compares this date with 365 days ago; the MinValue default
            // counts as never shown.
            return await GetPropertyAsync(PreferenceKeys.DATELASTSHOWN_APPREVIEW_PROMPT, DateTime.MinValue);
        }

        public async Task DateLastShownAppReviewPrompt(DateTime value)
        {
            await SetPropertyAsync(PreferenceKeys.DATELASTSHOWN_APPREVIEW_PROMPT, value);
        }

        /// <summary>
        /// A boolean kept apart from DateLastShownPushNotificationPrompt; the home prompt logic
        /// reads only the date, not this flag.
        /// </summary>
        public async Task<bool> HasShownPushNotificationPrompt()
        {
            return await GetPropertyAsync(PreferenceKeys.SHOWN_PUSH_NOTIFICATIONS_PROMPT, false);
        }

        public async Task HasShownPushNotificationPrompt(bool value)
        {
            await SetPropertyAsync(PreferenceKeys.SHOWN_PUSH_NOTIFICATIONS_PROMPT, value);
        }

        /// <summary>
        /// Empty string when unset; the coordinates for the nearby location are stored under
        /// separate keys by LocationNearbyLatLong.
        /// </summary>
        public async Task<string> LocationNearby()
        {
            return await GetPropertyAsync(PreferenceKeys.LOCATION_NEARBY, "");
        }

        public async Task LocationNearby(string value)
        {
            await SetPropertyAsync(PreferenceKeys.LOCATION_NEARBY, value);
        }

        /// <summary>
        /// Empty string when unset; GetHomePromptsItems treats a blank value as no Vkr card and
        /// skips the renewal check.
        /// </summary>
        public async Task<string> PrimaryVkrCardID()
        {
            return await GetPropertyAsync(PreferenceKeys.PRIMARY_VKR_ACCOUNT_ID, "");
        }

        public async Task PrimaryVkrCardID(string value)
        {
            await SetPropertyAsync(PreferenceKeys.PRIMARY_VKR_ACCOUNT_ID, value);
        }

        /// <summary>
        /// Empty string when no user ID has been stored.
        /// </summary>
        public async Task<string> LoggedInUserID()
        {
            return await GetPropertyAsync(PreferenceKeys.LOGGED_IN_USER_ID, "");
        }

        public async Task LoggedInUserID(string value)
        {
            await SetPropertyAsync(PreferenceKeys.LOGGED_IN_USER_ID, value);
        }

        /// <summary>
        /// The token and its expiry are two separate keys, and nothing here checks the expiry when
        /// returning the token.
        /// </summary>
        public async Task<string> AuthToken()
        {
            return await GetPropertyAsync(PreferenceKeys.AUTH_TOKEN, "");
        }

        public async Task AuthToken(string value)
        {
            await SetPropertyAsync(PreferenceKeys.AUTH_TOKEN, value);
        }

        /// <summary>
        /// DateTime.MinValue when unset, which is earlier than any real expiry date.
        /// </summary>
        public async Task<DateTime> AuthTokenExpires()
        {
            return await GetPropertyAsync(PreferenceKeys.AUTH_TOKEN_EXPIRES, DateTime.MinValue);
        }

        public async Task AuthTokenExpires(DateTime value)
        {
            await SetPropertyAsync(PreferenceKeys.AUTH_TOKEN_EXPIRES, value);
        }

        /// <summary>
        /// Falls back to the name Avatar_1000.png when nothing is stored.
        /// </summary>
        public async Task<string> ProfileImage()
        {
            return await GetPropertyAsync(PreferenceKeys.PROFILE_IMAGE, "Avatar_1000.png");
        }

        /// <summary>
        /// Writes the image name first and then stamps PROFILE_IMAGE_DATE_UPDATED with the current
        /// UTC time, so each change also moves the cache date; if the second write fails, the name
        /// is saved without a new date.
        /// </summary>
        public async Task ProfileImage(string value)
        {
            await SetPropertyAsync(PreferenceKeys.PROFILE_IMAGE, value);
            await SetPropertyAsync(PreferenceKeys.PROFILE_IMAGE_DATE_UPDATED, DateTime.UtcNow);
        }

        /// <summary>
        /// Gets or sets the Date that the profile image was last updated used to manage image caching
        /// </summary>
        public async Task<DateTime> ProfileImageDateUpdated()
        {
            return await GetPropertyAsync(PreferenceKeys.PROFILE_IMAGE_DATE_UPDATED, DateTime.MinValue);
        }

        /// <summary>
        /// Sets the cache date directly without changing the image name; ProfileImage(string)
        /// writes UTC time to this same key.
        /// </summary>
        public async Task ProfileImageDateUpdated(DateTime value)
        {
            await SetPropertyAsync(PreferenceKeys.PROFILE_IMAGE_DATE_UPDATED, value);
        }

        /// <summary>
        /// Reads latitude and longitude as two doubles, each defaulting to 0, and always returns a
        /// new Position, never null; an unset location therefore comes back as (0, 0).
        /// </summary>
        public async Task<Position> LocationNearbyLatLong()
        {
            var latitude = await GetPropertyAsync(PreferenceKeys.LOCATION_NEARBY_LATITUDE, 0D);
            var longitude = await GetPropertyAsync(PreferenceKeys.LOCATION_NEARBY_LONGITUDE, 0D);
            return new Position(latitude, longitude, 0);
        }

        /// <summary>
        /// Two separate writes, latitude then longitude; GetFavoriteCampgroundsAsync treats a zero
        /// in either one as having no location.
        /// </summary>
        public async Task LocationNearbyLatLong(Position value)
        {
            await SetPropertyAsync(PreferenceKeys.LOCATION_NEARBY_LATITUDE, value.Latitude);
            await SetPropertyAsync(PreferenceKeys.LOCATION_NEARBY_LONGITUDE, value.Longitude);
        }

        /// <summary>
        /// Gets or sets the Date that the location was last updated.
        /// </summary>
        public async Task<DateTime> DateLastUpdateLocation()
        {
            // DateTime.MinValue when the location has never been updated.
            return await GetPropertyAsync(PreferenceKeys.DATELASTUPDATE_LOCATION, DateTime.MinValue);
        }

        public async Task DateLastUpdateLocation(DateTime value)
        {
            await SetPropertyAsync(PreferenceKeys.DATELASTUPDATE_LOCATION, value);
        }

        /// <summary>
        /// Gets or sets the Date that the renew vkr prompt was last shown.
        /// </summary>
        public async Task<DateTime> DateLastShownRenewVKRPrompt()
        {
            // GetHomePromptsItems shows the renewal prompt only when this is more than 30 days in
            // the past.
            return await GetPropertyAsync(PreferenceKeys.DATELASTSHOWN_RENEW_VKR_PROMPT, DateTime.MinValue);
        }

        public async Task DateLastShownRenewVKRPrompt(DateTime value)
        {
            await SetPropertyAsync(PreferenceKeys.DATELASTSHOWN_RENEW_VKR_PROMPT, value);
        }

        /// <summary>
        /// Gets or sets the Date that the GPS tracking prompt was last shown.
        /// </summary>
        public async Task<DateTime> DateLastShownGPSTrackingPrompt()
        {
            // GetHomePromptsItems offers the location prompt only when this is more than 7 days in
            // the past.
            return await GetPropertyAsync(PreferenceKeys.DATELASTSHOWN_GPSTRACKING_PROMPT, DateTime.MinValue);
        }

        public async Task DateLastShownGPSTrackingPrompt(DateTime value)
        {
            await SetPropertyAsync(PreferenceKeys.DATELASTSHOWN_GPSTRACKING_PROMPT, value);
        }

        /// <summary>
        /// Gets or sets the Date that the Push Notifications prompt was last shown.
        /// </summary>
        public async Task<DateTime> DateLastShownPushNotificationPrompt()
        {
            // GetHomePromptsItems offers the push notification prompt only when this is more than
            // 7 days in the past.
            return await GetPropertyAsync(PreferenceKeys.DATELASTSHOWN_PUSHNOTIFICATIONS_PROMPT, DateTime.MinValue);
        }

        public async Task DateLastShownPushNotificationPrompt(DateTime value)
        {
            await SetPropertyAsync(PreferenceKeys.DATELASTSHOWN_PUSHNOTIFICATIONS_PROMPT, value);
        }

        /// <summary>
        /// Gets or sets the Date that the Content Update prompt was last shown.
        /// </summary>
        public async Task<DateTime> DateLastShownContentUpdatePrompt()
        {
            // Not read by GetHomePromptsItems itself; that method leaves the content update
            // decision to CampgroundHelper.
            return await GetPropertyAsync(PreferenceKeys.DATELASTSHOWN_CONTENTUPDATE_PROMPT, DateTime.MinValue);
        }

        public async Task DateLastShownContentUpdatePrompt(DateTime value)
        {
            await SetPropertyAsync(PreferenceKeys.DATELASTSHOWN_CONTENTUPDATE_PROMPT, value);
        }

        /// <summary>
        /// Reads false until set, so a fresh database reports the first run as not complete.
        /// </summary>
        public async Task<bool> IsFirstRunComplete()
        {
            return await GetPropertyAsync(PreferenceKeys.FIRST_RUN_COMPLETE, false);
        }

        public async Task IsFirstRunComplete(bool value)
        {
            await SetPropertyAsync(PreferenceKeys.FIRST_RUN_COMPLETE, value);
        }

        public async Task<bool> TOSAgreement()
        {
            return await GetPropertyAsync(PreferenceKeys.TOS_AGREEMENT, false);
        }

        public async Task TOSAgreement(bool value)
        {
            await SetPropertyAsync(PreferenceKeys.TOS_AGREEMENT, value);
        }

        public async Task<bool> WizardCompleted()
        {
            return await GetPropertyAsync(PreferenceKeys.WIZARD_COMPLETED, false);
        }

        public async Task WizardCompleted(bool value)
        {
            await SetPropertyAsync(PreferenceKeys.WIZARD_COMPLETED, value);
        }

        /// <summary>
        /// Defaults to false; FirstRunAsync also writes false here each time it runs.
        /// </summary>
        public async Task<bool> WifiOnlyUpdates()
        {
            return await GetPropertyAsync(PreferenceKeys.WIFI_ONLY_UPDATES, false);
        }

        public async Task WifiOnlyUpdates(bool value)
        {
            await SetPropertyAsync(PreferenceKeys.WIFI_ONLY_UPDATES, value);
        }

        /// <summary>
        /// Defaults to false when unset; FirstRunAsync writes false here each time it runs, so the
        /// row exists afterwards.
        /// </summary>
        public async Task<bool> ReceivePushNotifications()
        {
            return await GetPropertyAsync(PreferenceKeys.RECEIVE_PUSH_NOTIFICATIONS, false);
        }

        public async Task ReceivePushNotifications(bool value)
        {
            await SetPropertyAsync(PreferenceKeys.RECEIVE_PUSH_NOTIFICATIONS, value);
        }

        /// <summary>
        /// Also reset to false by FirstRunAsync.
        /// </summary>
        public async Task<bool> ReceiveNationalPushNotifications()
        {
            return await GetPropertyAsync(PreferenceKeys.RECEIVE_PUSH_NOTIFICATIONS_NATIONAL, false);
        }

        public async Task ReceiveNationalPushNotifications(bool value)
        {
            await SetPropertyAsync(PreferenceKeys.RECEIVE_PUSH_NOTIFICATIONS_NATIONAL, value);
        }

        /// <summary>
        /// Also reset to false by FirstRunAsync.
        /// </summary>
        public async Task<bool> ReceiveFavoriteEventUpdates()
        {
            return await GetPropertyAsync(PreferenceKeys.RECEIVE_FAVORITE_EVENTS_UPDATES, false);
        }

        public async Task ReceiveFavoriteEventUpdates(bool value)
        {
            await SetPropertyAsync(PreferenceKeys.RECEIVE_FAVORITE_EVENTS_UPDATES, value);
        }

        /// <summary>
        /// Not among the flags FirstRunAsync resets, so it keeps whatever value was stored.
        /// </summary>
        public async Task<bool> ReceiveFavoriteHotDealUpdates()
        {
            return await GetPropertyAsync(PreferenceKeys.RECEIVE_FAVORITE_HOTDEAL_UPDATES, false);
        }

        public async Task ReceiveFavoriteHotDealUpdates(bool value)
        {
            await SetPropertyAsync(PreferenceKeys.RECEIVE_FAVORITE_HOTDEAL_UPDATES, value);
        }

        /// <summary>
        /// Also reset to false by FirstRunAsync.
        /// </summary>
        public async Task<bool> ReceiveEmergencyAlerts()
        {
            return await GetPropertyAsync(PreferenceKeys.RECEIVE_EMERGENCY_ALERTS, false);
        }

        public async Task ReceiveEmergencyAlerts(bool value)
        {
            await SetPropertyAsync(PreferenceKeys.RECEIVE_EMERGENCY_ALERTS, value);
        }

        public async Task<bool> UseCelsiusForTemperature()
        {
            return await GetPropertyAsync(PreferenceKeys.USE_CELSIUS_FOR_TEMPERATURE, false);
        }

        public async Task UseCelsiusForTemperature(bool value)
        {
            await SetPropertyAsync(PreferenceKeys.USE_CELSIUS_FOR_TEMPERATURE, value);
        }

        /// <summary>
        /// Returns "C" only when the Celsius flag reads true; an unset, false or unreadable value
        /// all give "F".
        /// </summary>
        public async Task<string> PreferredTemperatureUnit()
        {
            if (await UseCelsiusForTemperature())
            {
                return "C";
            }

            return "F";
        }

        /// <summary>
        /// Uses the same stored key as DistanceType(); the two are a boolean view and an enum view
        /// of one setting.
        /// </summary>
        public async Task<bool> UseKilometersForDistance()
        {
            return await GetPropertyAsync(PreferenceKeys.USE_KILOMETERS_FOR_DISTANCE, false);
        }

        public async Task UseKilometersForDistance(bool value)
        {
            await SetPropertyAsync(PreferenceKeys.USE_KILOMETERS_FOR_DISTANCE, value);
        }

        /// <summary>
        /// A stored true maps to Kilometers, and anything else, including an unset key, maps to
        /// Miles.
        /// </summary>
        public async Task<DistanceType> DistanceType()
        {
            return await GetPropertyAsync(PreferenceKeys.USE_KILOMETERS_FOR_DISTANCE, false) ? Helpers.DistanceType.Kilometers : Helpers.DistanceType.Miles;
        }

        /// <summary>
        /// Kilometers stores true and every other DistanceType value stores false, so any unit
        /// other than Kilometers reads back as Miles.
        /// </summary>
        public async Task DistanceType(DistanceType value)
        {
            var newValue = value == Helpers.DistanceType.Kilometers;
            await SetPropertyAsync(PreferenceKeys.USE_KILOMETERS_FOR_DISTANCE, newValue);
        }

        /// <summary>
        /// Setter for SHOWN_IOS_OS_PUSH_NOTIFICATION_PROMPT; its getter is the parameterless
        /// overload further down.
        /// </summary>
        public async Task HasShownIosOSPrompt(bool value)
        {
            await SetPropertyAsync(PreferenceKeys.SHOWN_IOS_OS_PUSH_NOTIFICATION_PROMPT, value);
        }

        public async Task<bool> LocationUsageEnabled()
        {
            return await GetPropertyAsync(PreferenceKeys.LOCATION_ENABLED, false);
        }

        public async Task LocationUsageEnabled(bool value)
        {
            await SetPropertyAsync(PreferenceKeys.LOCATION_ENABLED, value);
        }

        /// <summary>
        /// Once this is true, GetHomePromptsItems stops offering the location prompt, whatever the
        /// last-shown date is.
        /// </summary>
        public async Task<bool> HasShownOSLocationEnablePrompt()
        {
            return await GetPropertyAsync(PreferenceKeys.HAS_SHOWN_LOCATION_PROMPT, false);
        }

        public async Task HasShownOSLocationEnablePrompt(bool value)
        {
            await SetPropertyAsync(PreferenceKeys.HAS_SHOWN_LOCATION_PROMPT, value);
        }

        public async Task<bool> HasShownIosOSPrompt()
        {
            return await GetPropertyAsync(PreferenceKeys.SHOWN_IOS_OS_PUSH_NOTIFICATION_PROMPT, false);
        }

        /// <summary>
        /// Reads SHOW_NOTIFICATION_PROMPT, a different key from the SHOWN_PUSH_NOTIFICATIONS_PROMPT
        /// used by HasShownPushNotificationPrompt.
        /// </summary>
        public async Task<bool> ShownNotificationPrompt()
        {
            return await GetPropertyAsync(PreferenceKeys.SHOW_NOTIFICATION_PROMPT, false);
        }

        public async Task ShownNotificationPrompt(bool value)
        {
            await SetPropertyAsync(PreferenceKeys.SHOW_NOTIFICATION_PROMPT, value);
        }

        /// <summary>
        /// Looks up the key by its enum member name, since Convert.ToString on an enum gives the
        /// name, e.g. "APP_LAUNCH_COUNT", then converts the stored text to T. A missing row gives
        /// defaultValue. So does any exception from the lookup or the conversion, such as a null
        /// Value read as int. For T = string, a stored null comes back as null rather than as the
        /// default.
        /// </summary>
        private async Task<T> GetPropertyAsync<T>(PreferenceKeys key, T defaultValue)
        {
            try
            {
                // Each call loads the whole AppPreference table through GetAppPreferenceAsync and
                // searches it in memory.
                var appPreference = await GetAppPreferenceAsync(Convert.ToString(key));
                if (appPreference == null)
                {
                    return defaultValue;
                }

                // Convert.ChangeType parses with the current culture, the same one
                // Convert.ToString used when SetPropertyAsync wrote the value; e.g. a double
                // written as "12.5" parses back to 12.5 under that culture.
                return (T)Convert.ChangeType(appPreference.Value, typeof(T));
            }
            catch (Exception)
            {
                // Every error is swallowed, so callers only ever see the default; a value that
                // cannot be parsed looks the same as one that was never set.
                return defaultValue;
            }
        }

        /// <summary>
        /// Upserts by key: it finds the row whose key matches ignoring case and updates its Value,
        /// or else inserts a new AppPreference. Values are stored as Convert.ToString text (bool as
        /// "True" or "False", DateTime in the current culture's format) and null as a null Value.
        /// Unlike GetPropertyAsync it has no catch, so a failure reaches the caller.
        /// </summary>
        private async Task SetPropertyAsync<T>(PreferenceKeys key, T value)
        {
            var appPreference = await GetAppPreferenceAsync(Convert.ToString(key));
            if (appPreference == null)
            {
                // Insert path: the new row's Key is the enum member name, the same text
                // GetAppPreferenceAsync compares against on later reads.
                var databaseConnection = await GetDatabaseConnectionAsync<AppPreference>().ConfigureAwait(false);
                await AttemptAndRetry(() => databaseConnection.InsertAsync(new AppPreference
                    {
                        Key = Convert.ToString(key),
                        Value = value == null ? null : Convert.ToString(value)
                    }))
                    .ConfigureAwait(false);
            }
            else
            {
                // Update path: changes the row object read above and writes it back under its
                // existing ID.
                appPreference.Value = value == null ? null : Convert.ToString(value);
                var databaseConnection = await GetDatabaseConnectionAsync<AppPreference>().ConfigureAwait(false);
                await AttemptAndRetry(() => databaseConnection.UpdateAsync(appPreference)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Creates the app data folder if it is missing, and creates the nine tables only when the
        /// database file does not exist yet, so tables missing from an existing file are not
        /// created here. It then writes false to five notification-related flags on every call.
        /// </summary>
        public async Task FirstRunAsync()
        {
            if (!Directory.Exists(_contentProfile.AppDataLocation))
            {
                Directory.CreateDirectory(_contentProfile.AppDataLocation);
            }

            // The file check gates table creation; once the file exists, all the
            // InitializeTableAsync calls are skipped.
            if (!File.Exists(_contentProfile.SqlLiteLocation))
            {
                await InitializeTableAsync<AppPreference>();
                await InitializeTableAsync<FavoriteCampground>();
                await InitializeTableAsync<SubscribedCampground>();
                await InitializeTableAsync<RecentCampground>();
                await InitializeTableAsync<VkrAccount>();
                await InitializeTableAsync<CampgroundFilter>();
                await InitializeTableAsync<Models.Notification>();
                await InitializeTableAsync<User>();
                await InitializeTableAsync<RecentSearch>();
            }

            // These writes go through the app-wide Preferences instance reached from the app's
            // Current object rather than through this object.
            await RenvedorApp.Current.Preferences.WifiOnlyUpdates(false);
            await RenvedorApp.Current.Preferences.ReceiveFavoriteEventUpdates(false);
            await RenvedorApp.Current.Preferences.ReceiveEmergencyAlerts(false);
            await RenvedorApp.Current.Preferences.ReceivePushNotifications(false);
            await RenvedorApp.Current.Preferences.ReceiveNationalPushNotifications(false);
        }

        /// <summary>
        /// Adds a column of SQLite type text to an existing table, on a new synchronous connection
        /// opened on the database file. Table and column names go through QuoteIdentifier. SQLite
        /// rejects ADD COLUMN for a name already present, and ColumnExistsInTable is the matching
        /// check.
        /// </summary>
        public void AlterTable(string sTableName, string sColumnName)
        {
            using var databaseConnection = new SQLiteConnection(_contentProfile.SqlLiteLocation, true);
            databaseConnection.Execute("ALTER TABLE " + QuoteIdentifier(sTableName) + " ADD COLUMN " + QuoteIdentifier(sColumnName) + " text;");
            databaseConnection.Close();
            databaseConnection.Dispose();
        }

        /// <summary>
        /// Same as the two-argument overload, but with the given type text; dataType goes into the
        /// SQL as given, without QuoteIdentifier, e.g. "integer" produces ADD COLUMN "Name"
        /// integer.
        /// </summary>
        public void AlterTable(string sTableName, string sColumnName, string dataType)
        {
            using var databaseConnection = new SQLiteConnection(_contentProfile.SqlLiteLocation, true);
            databaseConnection.Execute("ALTER TABLE " + QuoteIdentifier(sTableName) + " ADD COLUMN " + QuoteIdentifier(sColumnName) + " " + dataType + ";");
            databaseConnection.Close();
            databaseConnection.Dispose();
        }

        public bool ColumnExistsInTable(string sTableName, string sColumnName)
        {
            var returnValue = true;
            using var databaseConnection = new SQLiteConnection(_contentProfile.SqlLiteLocation, true);
            returnValue = databaseConnection.Query<TableInfoRecord>("PRAGMA table_info(" + QuoteIdentifier(sTableName) + ")").Exists(x => x.name == sColumnName);
            return returnValue;
        }

        /// <summary>
        /// Wraps a name in double quotes and doubles any quote inside it, the SQLite rule for
        /// quoted identifiers: my"col becomes "my""col", and null is treated as an empty name,
        /// giving just a pair of quotes.
        /// </summary>
        private static string QuoteIdentifier(string identifier)
        {
            return "\"" + (identifier ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }

        #region RecentCampgrounds

        /// <summary>
        /// Loads all rows and sorts them newest DateViewed first; TrimRecentCampgroundsAsync
        /// depends on this order to keep the newest 25. A null list is passed through unsorted.
        /// </summary>
        public async Task<List<RecentCampground>> GetRecentCampgroundsAsync()
        {
            var databaseConnection = await GetDatabaseConnectionAsync<RecentCampground>().ConfigureAwait(false);
            var recentCampgrounds = await AttemptAndRetry(() => databaseConnection.Table<RecentCampground>().ToListAsync()).ConfigureAwait(false);
            if (recentCampgrounds != null)
            {
                recentCampgrounds = recentCampgrounds.OrderByDescending(e => e.DateViewed).ToList();
            }

            return recentCampgrounds;
        }

        #endregion

        #region FavoriteCampgrounds

        /// <summary>
        /// Favorites are soft-deleted through IsActive. By default only active rows are returned;
        /// returnInactive = true returns every row, which the add and update methods need to find a
        /// row to reactivate. A null or empty list is returned as is.
        /// </summary>
        public async Task<List<FavoriteCampground>> GetFavoriteCampgroundsAsync(bool returnInactive = false)
        {
            var databaseConnection = await GetDatabaseConnectionAsync<FavoriteCampground>().ConfigureAwait(false);
            var retVal = await AttemptAndRetry(() => databaseConnection.Table<FavoriteCampground>().ToListAsync()).ConfigureAwait(false);
            if (!returnInactive && retVal?.Count > 0)
            {
                retVal = retVal.Where(f => f.IsActive).ToList();
            }

            return retVal;
        }

        #endregion

        #region SubscribedCampgrounds

        /// <summary>
        /// Returns every subscription row unfiltered; subscriptions have no active flag and are
        /// deleted outright.
        /// </summary>
        public async Task<List<SubscribedCampground>> GetSubscribedCampgroundsAsync()
        {
            var databaseConnection = await GetDatabaseConnectionAsync<SubscribedCampground>().ConfigureAwait(false);
            return await AttemptAndRetry(() => databaseConnection.Table<SubscribedCampground>().ToListAsync()).ConfigureAwait(false);
        }

        /// <summary>
        /// A single stored topic ID string, kept apart from the SubscribedCampground table rows;
        /// empty when unset.
        /// </summary>
        public async Task<string> SubscribedCampgroundTopicId()
        {
            return await GetPropertyAsync(PreferenceKeys.SUBSCRIBED_CAMPGROUND, "");
        }

        public async Task SubscribedCampgroundTopicId(string value)
        {
            await SetPropertyAsync(PreferenceKeys.SUBSCRIBED_CAMPGROUND, value);
        }

        #endregion

        #region VkrAccounts

        /// <summary>
        /// After loading, fills PrimaryInformation and Reservations from their serialized text
        /// columns, the reverse of what SaveVkrAccountsAsync writes; blank columns leave those
        /// properties untouched.
        /// </summary>
        public async Task<List<VkrAccount>> GetVkrAccountsAsync()
        {
            var databaseConnection = await GetDatabaseConnectionAsync<VkrAccount>().ConfigureAwait(false);
            var vkrCards = await AttemptAndRetry(() => databaseConnection.Table<VkrAccount>().ToListAsync()).ConfigureAwait(false);

            foreach (var vkrCard in vkrCards)
            {
                if (!string.IsNullOrEmpty(vkrCard.PrimaryInformationData))
                {
                    vkrCard.PrimaryInformation = SerializationHelper.DeserializeObject<PrimaryInformation>(vkrCard.PrimaryInformationData);
                }

                if (!string.IsNullOrWhiteSpace(vkrCard.ReservationsData))
                {
                    vkrCard.Reservations = SerializationHelper.DeserializeObject<List<ReservationDetail>>(vkrCard.ReservationsData);
                }
            }

            return vkrCards;
        }

        /// <summary>
        /// Deletes row by row by ID rather than with DeleteAllAsync; an empty table does nothing.
        /// </summary>
        public async Task DeleteAllVkrAccountsAsync()
        {
            var databaseConnection = await GetDatabaseConnectionAsync<VkrAccount>().ConfigureAwait(false);
            var vkrCards = await AttemptAndRetry(() => databaseConnection.Table<VkrAccount>().ToListAsync()).ConfigureAwait(false);

            foreach (var vkrAccount in vkrCards)
            {
                await AttemptAndRetry(() => databaseConnection.Table<VkrAccount>().DeleteAsync(x => x.ID == vkrAccount.ID)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Same row-by-row pattern as DeleteAllVkrAccountsAsync, for the User table.
        /// </summary>
        public async Task DeleteAllUsersAsync()
        {
            var dataBaseConnection = await GetDatabaseConnectionAsync<User>().ConfigureAwait(false);
            var users = await AttemptAndRetry(() => dataBaseConnection.Table<User>().ToListAsync()).ConfigureAwait(false);

            foreach (var user in users)
            {
                await AttemptAndRetry(() => dataBaseConnection.Table<User>().DeleteAsync(x => x.ID == user.ID)).ConfigureAwait(false);
            }
        }

        #endregion

        #region User

        public async Task<List<User>> GetUserAccountsAsync()
        {
            var databaseConnection = await GetDatabaseConnectionAsync<User>().ConfigureAwait(false);
            return await AttemptAndRetry(() => databaseConnection.Table<User>().ToListAsync()).ConfigureAwait(false);
        }

        #endregion

        #region FavoriteCampgroundCRUD

        /// <summary>
        /// Checks only active favorites, so a campground with only an inactive row gives false.
        /// </summary>
        public async Task<bool> FavoriteExistsAsync(int campgroundId)
        {
            var f = await GetFavoriteCampgroundsAsync();
            return f.Exists(f => f.CampgroundID == campgroundId);
        }

        /// <summary>
        /// Inserts a FavoriteCampground for each campground whose IsFavorite flag is false, using a
        /// new CampgroundsBLL on the app's current content profile. It decides from IsFavorite
        /// alone and never reads existing FavoriteCampground rows.
        /// </summary>
        public async Task FavoriteAllCampgroundsAsync()
        {
            CampgroundsBLL _campgroundsBLL = new CampgroundsBLL(RenvedorApp.Current.GetContentProfile());
            var allCampgrounds = await _campgroundsBLL.GetCampgroundsAsync(false);

            var databaseConnection = await GetDatabaseConnectionAsync<FavoriteCampground>().ConfigureAwait(false);
            for (int i = 0; i < allCampgrounds.Count; i++)
            {
                if (!allCampgrounds[i].IsFavorite)
                {
                    FavoriteCampground favoriteCampground = new FavoriteCampground
                    {
                        CampgroundID = allCampgrounds[i].CampgroundID
                    };

                    await AttemptAndRetry(() => databaseConnection.InsertAsync(favoriteCampground)).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Keeps one row per campground. If any row exists, active or not, it is reactivated and
        /// its DateAdded is reset to the current local time as text. Only when none exists is a new
        /// row inserted, so adding twice updates the row rather than duplicating it.
        /// </summary>
        public async Task AddFavoriteCampgroundAsync(int campgroundId)
        {
            var favoriteCampgrounds = await GetFavoriteCampgroundsAsync(true);
            var favoriteCampground = new FavoriteCampground
            {
                CampgroundID = campgroundId
            };

            // Find returns the first match, so when rows are duplicated only the first one is
            // reactivated.
            var existingFavoriteCampground = favoriteCampgrounds?.Find(f => f.CampgroundID == campgroundId);
            if (existingFavoriteCampground == null)
            {
                var databaseConnection = await GetDatabaseConnectionAsync<FavoriteCampground>().ConfigureAwait(false);
                await AttemptAndRetry(() => databaseConnection.InsertAsync(favoriteCampground)).ConfigureAwait(false);
            }
            else
            {
                existingFavoriteCampground.IsActive = true;
                existingFavoriteCampground.DateAdded = DateTime.Now.ToString();
                var databaseConnection = await GetDatabaseConnectionAsync<FavoriteCampground>().ConfigureAwait(false);
                await AttemptAndRetry(() => databaseConnection.UpdateAsync(existingFavoriteCampground)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Inserts the given object when no row for its CampgroundID exists. Otherwise it
        /// reactivates and writes the stored row, so other fields on the passed object are not
        /// saved in that case.
        /// </summary>
        public async Task UpdateFavoriteCampgroundAsync(FavoriteCampground campground)
        {
            var favoriteCampgrounds = await GetFavoriteCampgroundsAsync(true);
            var existingFavoriteCampground = favoriteCampgrounds?.Find(f => f.CampgroundID == campground.CampgroundID);
            if (existingFavoriteCampground == null)
            {
                var databaseConnection = await GetDatabaseConnectionAsync<FavoriteCampground>().ConfigureAwait(false);
                await AttemptAndRetry(() => databaseConnection.InsertAsync(campground)).ConfigureAwait(false);
            }
            else
            {
                existingFavoriteCampground.IsActive = true;
                existingFavoriteCampground.DateAdded = DateTime.Now.ToString();
                var databaseConnection = await GetDatabaseConnectionAsync<FavoriteCampground>().ConfigureAwait(false);
                await AttemptAndRetry(() => databaseConnection.UpdateAsync(existingFavoriteCampground)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Soft delete: sets IsActive to false and stamps DateAdded with the current time. It
        /// searches active favorites only, so removing a campground that is not an active favorite
        /// does nothing.
        /// </summary>
        public async Task DeleteFavoriteCampgroundAsync(int campgroundId)
        {
            var favoriteCampgrounds = await GetFavoriteCampgroundsAsync();
            var favoriteCampground = favoriteCampgrounds.Find(f => f.CampgroundID == campgroundId);
            if (favoriteCampground != null)
            {
                favoriteCampground.IsActive = false;
                favoriteCampground.DateAdded = DateTime.Now.ToString();
                var databaseConnection = await GetDatabaseConnectionAsync<FavoriteCampground>().ConfigureAwait(false);
                await AttemptAndRetry(() => databaseConnection.UpdateAsync(favoriteCampground)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Soft-deletes each active favorite with one update per row; unlike
        /// DeleteFavoriteCampgroundAsync, it leaves DateAdded unchanged.
        /// </summary>
        public async Task DeleteAllFavoriteCampgroundsAsync()
        {
            var favoriteCampgrounds = await GetFavoriteCampgroundsAsync();

            var databaseConnection = await GetDatabaseConnectionAsync<FavoriteCampground>().ConfigureAwait(false);
            foreach (FavoriteCampground favoriteCampground in favoriteCampgrounds)
            {
                favoriteCampground.IsActive = false;
                await AttemptAndRetry(() => databaseConnection.UpdateAsync(favoriteCampground)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Removes every FavoriteCampground row, active and inactive, in one DeleteAllAsync call.
        /// </summary>
        public async Task PurgeAllFavoriteCampgroundsAsync()
        {
            var favoriteCampgrounds = await GetFavoriteCampgroundsAsync();
            var databaseConnection = await GetDatabaseConnectionAsync<FavoriteCampground>().ConfigureAwait(false);
            await AttemptAndRetry(() => databaseConnection.DeleteAllAsync<FavoriteCampground>()).ConfigureAwait(false);
        }

        #endregion

        #region SubscribedCampgroundCRUD

        public async Task<bool> SubscriptionExistsAsync(int campgroundId)
        {
            var s = await GetSubscribedCampgroundsAsync();
            return s.Exists(f => f.CampgroundID == campgroundId);
        }

        /// <summary>
        /// Inserts only when no row for the campground ID exists, so repeated calls leave a single
        /// row.
        /// </summary>
        public async Task AddSubscribedCampgroundAsync(int campgroundId)
        {
            var sCampgrounds = await GetSubscribedCampgroundsAsync();
            var fCampground = new SubscribedCampground
            {
                CampgroundID = campgroundId
            };

            if (!sCampgrounds.Exists(f => f.CampgroundID == campgroundId))
            {
                var databaseConnection = await GetDatabaseConnectionAsync<SubscribedCampground>().ConfigureAwait(false);
                await AttemptAndRetry(() => databaseConnection.InsertAsync(fCampground)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Deletes the first row matching the campground ID, using its row ID; no match does
        /// nothing.
        /// </summary>
        public async Task DeleteSubscribedCampgroundAsync(int campgroundId)
        {
            var fCampgrounds = await GetSubscribedCampgroundsAsync();
            var fCampground = fCampgrounds.Find(f => f.CampgroundID == campgroundId);
            if (fCampground != null)
            {
                var databaseConnection = await GetDatabaseConnectionAsync<SubscribedCampground>().ConfigureAwait(false);
                await AttemptAndRetry(() => databaseConnection.Table<SubscribedCampground>().DeleteAsync(s => s.ID == fCampground.ID)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Deletes one row at a time and requests a connection on each pass of the loop.
        /// </summary>
        public async Task DeleteAllSubscribedCampgroundsAsync()
        {
            var subscribedCampgrounds = await GetSubscribedCampgroundsAsync();
            foreach (SubscribedCampground subscribedCampground in subscribedCampgrounds)
            {
                var databaseConnection = await GetDatabaseConnectionAsync<SubscribedCampground>().ConfigureAwait(false);
                await AttemptAndRetry(() => databaseConnection.Table<SubscribedCampground>().DeleteAsync(s => s.ID == subscribedCampground.ID)).ConfigureAwait(false);
            }
        }

        #endregion

        #region RecentCampgroundCRUD

        /// <summary>
        /// Deletes each recent row individually after loading the rows in newest-first order.
        /// </summary>
        public async Task DeleteAllRecentCampgrounds()
        {
            var recentCampgrounds = await GetRecentCampgroundsAsync();

            var databaseConnection = await GetDatabaseConnectionAsync<RecentCampground>().ConfigureAwait(false);
            foreach (RecentCampground recentCampground in recentCampgrounds)
            {
                await AttemptAndRetry(() => databaseConnection.Table<RecentCampground>().DeleteAsync(s => s.ID == recentCampground.ID)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Update or insert, then trim. A campground already listed gets DateViewed set to now,
        /// which moves it to the top of the newest-first list; otherwise a new row stamped with now
        /// is inserted. In both cases TrimRecentCampgroundsAsync then caps the table at 25 rows.
        /// </summary>
        public async Task AddRecentCampground(int campgroundId)
        {
            var recentCampgrounds = await GetRecentCampgroundsAsync();

            var recentCampground = new RecentCampground
            {
                CampgroundID = campgroundId,
                DateViewed = DateTime.Now
            };

            var campgroundList = recentCampgrounds.Exists(c => c.CampgroundID == campgroundId);
            // The non-short-circuit & evaluates both sides; Exists being true already implies the
            // list is not empty.
            if (recentCampgrounds.Count() > 0 & campgroundList)
            {
                // SingleOrDefault throws when two rows share the campground ID, so this relies on
                // the update-or-insert above keeping at most one row per campground.
                recentCampground = recentCampgrounds.Where(c => c.CampgroundID == campgroundId).SingleOrDefault();
                if (recentCampground != null)
                {
                    recentCampground.DateViewed = DateTime.Now;
                    var databaseConnection = await GetDatabaseConnectionAsync<RecentCampground>().ConfigureAwait(false);
                    await AttemptAndRetry(() => databaseConnection.UpdateAsync(recentCampground)).ConfigureAwait(false);
                }
            }
            else
            {
                var databaseConnection = await GetDatabaseConnectionAsync<RecentCampground>().ConfigureAwait(false);
                await AttemptAndRetry(() => databaseConnection.InsertAsync(recentCampground)).ConfigureAwait(false);
            }

            await TrimRecentCampgroundsAsync();
        }

        /// <summary>
        /// Deletes only the first row for the campground ID; an ID that is not listed is ignored.
        /// </summary>
        public async Task DeleteRecentCampground(int iCampgroundID)
        {
            var recentCampgrounds = await GetRecentCampgroundsAsync();
            var recentCampground = recentCampgrounds.Find(f => f.CampgroundID == iCampgroundID);
            if (recentCampground != null)
            {
                var databaseConnection = await GetDatabaseConnectionAsync<RecentCampground>().ConfigureAwait(false);
                await AttemptAndRetry(() => databaseConnection.Table<RecentCampground>().DeleteAsync(r => r.ID == recentCampground.ID)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Works on the newest-first list, so Skip(25) selects the oldest extras: with 28 rows the
        /// 3 oldest by DateViewed are deleted, and 25 rows or fewer delete nothing.
        /// </summary>
        public async Task TrimRecentCampgroundsAsync()
        {
            var recentCampgrounds = await GetRecentCampgroundsAsync();
            if (recentCampgrounds != null && recentCampgrounds.Count > 25)
            {
                var campgroundsToDelete = recentCampgrounds.Skip(25).ToList();
                var databaseConnection = await GetDatabaseConnectionAsync<RecentCampground>().ConfigureAwait(false);
                foreach (var recentCampground in campgroundsToDelete)
                {
                    await AttemptAndRetry(() => databaseConnection.Table<RecentCampground>().DeleteAsync(r => r.ID == recentCampground.ID))
                        .ConfigureAwait(false);
                }
            }
        }

        #endregion

        #region RecentSearchCRUD

        /// <summary>
        /// Returns every recent search, newest DateViewed first; a null list is returned unsorted.
        /// </summary>
        public async Task<List<RecentSearch>> GetRecentSearchesAsync()
        {
            var databaseConnection = await GetDatabaseConnectionAsync<RecentCampground>().ConfigureAwait(false);
            var recentSearches = await AttemptAndRetry(() => databaseConnection.Table<RecentSearch>().ToListAsync()).ConfigureAwait(false);
            if (recentSearches != null)
            {
                recentSearches = recentSearches.OrderByDescending(e => e.DateViewed).ToList();
            }

            return recentSearches;
        }

        /// <summary>
        /// Deletes each search by object; the Count() &gt; 0 check only avoids requesting a
        /// connection for an empty list.
        /// </summary>
        public async Task DeleteAllRecentSearchesAsync()
        {
            var recentSearches = await GetRecentSearchesAsync();

            if (recentSearches.Count() > 0)
            {
                var databaseConnection = await GetDatabaseConnectionAsync<RecentSearch>().ConfigureAwait(false);
                foreach (RecentSearch recentSearch in recentSearches)
                {
                    await AttemptAndRetry(() => databaseConnection.DeleteAsync(recentSearch)).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Looks up the search by ID and, if it is found, passes it to the object overload; an
        /// unknown ID does nothing.
        /// </summary>
        public async Task DeleteRecentlySearchedAsync(int recentSearchID)
        {
            await GetDatabaseConnectionAsync<RecentSearch>().ConfigureAwait(false);
            var recentSearch = await GetRecentSearchAsync(recentSearchID);
            if (recentSearch != null)
            {
                await DeleteRecentlySearchedAsync(recentSearch);
            }
        }

        /// <summary>
        /// Deletes by the object's primary key, so the passed RecentSearch must carry its stored
        /// ID.
        /// </summary>
        public async Task DeleteRecentlySearchedAsync(RecentSearch recentSearch)
        {
            var databaseConnection = await GetDatabaseConnectionAsync<RecentSearch>().ConfigureAwait(false);
            await AttemptAndRetry(() => databaseConnection.DeleteAsync(recentSearch)).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds one list item per stored search through RecentSearchFactory and sorts the items
        /// by their DateViewed, newest first; an empty table gives an empty list.
        /// </summary>
        public async Task<List<FindARenvedorListItemViewModel>> GetRecentlySearchViewModelsAsync()
        {
            var databaseConnection = await GetDatabaseConnectionAsync<RecentCampground>().ConfigureAwait(false);
            var recentSearches = await AttemptAndRetry(() => databaseConnection.Table<RecentSearch>().ToListAsync()).ConfigureAwait(false);

            var viewModels = new List<FindARenvedorListItemViewModel>();
            var recentSearchFactory = new RecentSearchFactory();
            foreach (var recentSearch in recentSearches)
            {
                viewModels.Add(recentSearchFactory.ConstructViewModel(recentSearch));
            }

            if (viewModels.Count > 0)
            {
                viewModels = viewModels.OrderByDescending(s => s.DateViewed).ToList();
            }

            return viewModels;
        }

        /// <summary>
        /// Returns the row with the given ID, or null when none matches.
        /// </summary>
        public async Task<RecentSearch> GetRecentSearchAsync(int RecentSearchID)
        {
            var databaseConnection = await GetDatabaseConnectionAsync<RecentSearch>().ConfigureAwait(false);
            return await AttemptAndRetry(() => databaseConnection.Table<RecentSearch>().Where(x => x.ID == RecentSearchID).FirstOrDefaultAsync());
        }

        /// <summary>
        /// Touches only rows already stored (ID not 0): DateViewed is set to now and the row is
        /// updated. An unsaved search with ID 0 is ignored here; AddRecentlySearchItemAsync is the
        /// insert path.
        /// </summary>
        public async Task UpdateRecentlySearchedAsync(RecentSearch recentSearch)
        {
            var databaseConnection = await GetDatabaseConnectionAsync<RecentCampground>().ConfigureAwait(false);
            if (recentSearch.ID != 0)
            {
                recentSearch.DateViewed = DateTime.Now;
                await databaseConnection.UpdateAsync(recentSearch);
            }
        }

        /// <summary>
        /// Converts the list item back into a RecentSearch; whether anything is written depends on
        /// the ID the factory puts on it.
        /// </summary>
        public async Task UpdateRecentlySearchedAsync(FindARenvedorListItemViewModel recentSearchViewModel)
        {
            var recentSearchFactory = new RecentSearchFactory();
            var recentSearch = recentSearchFactory.Construct(recentSearchViewModel);
            await UpdateRecentlySearchedAsync(recentSearch);
        }

        /// <summary>
        /// Upsert by ID: 0 means not yet stored and inserts, while any other ID updates that row.
        /// DateViewed is saved as passed, not stamped here.
        /// </summary>
        public async Task AddRecentlySearchItemAsync(RecentSearch recentSearch)
        {
            var databaseConnection = await GetDatabaseConnectionAsync<RecentCampground>().ConfigureAwait(false);
            if (recentSearch.ID == 0)
            {
                await databaseConnection.InsertAsync(recentSearch);
            }
            else
            {
                await databaseConnection.UpdateAsync(recentSearch);
            }
        }

        #endregion

        #region UserCRUD

        /// <summary>
        /// Matches an existing user by UserID ignoring case (via ToUpper) and copies that row's ID
        /// onto the incoming object so UpdateAsync overwrites it; otherwise it inserts. A null
        /// UserID on either side throws from ToUpper.
        /// </summary>
        public async Task SaveUserAsync(User user)
        {
            var userList = await GetUserAccountsAsync().ConfigureAwait(false);
            var databaseConnection = await GetDatabaseConnectionAsync<User>().ConfigureAwait(false);
            var existingUser = userList.Find(f => f.UserID.ToUpper() == user.UserID.ToUpper());
            if (existingUser != null)
            {
                user.ID = existingUser.ID;
                await AttemptAndRetry(() => databaseConnection.UpdateAsync(user)).ConfigureAwait(false);
            }
            else
            {
                await AttemptAndRetry(() => databaseConnection.InsertAsync(user)).ConfigureAwait(false);
            }
        }

        #endregion

        #region VkrAccountCRUD

        /// <summary>
        /// Upserts each account, matched by AccountNumber ignoring case, and tags it with userId.
        /// PrimaryInformation and Reservations are first serialized into their text columns so
        /// GetVkrAccountsAsync can rebuild them. Stored accounts are read once before the loop, so
        /// two new accounts with the same number in one call are both inserted; stored accounts
        /// missing from the list are left in place.
        /// </summary>
        public async Task SaveVkrAccountsAsync(string userId, List<VkrAccount> addVkrAccountList)
        {
            var vkrAccountList = await GetVkrAccountsAsync().ConfigureAwait(false);
            var databaseConnection = await GetDatabaseConnectionAsync<VkrAccount>().ConfigureAwait(false);
            foreach (var vkrAccount in addVkrAccountList)
            {
                var existingVkrAccount = vkrAccountList.Find(f => f.AccountNumber.ToUpper() == vkrAccount.AccountNumber.ToUpper());
                vkrAccount.UserID = userId;
                if (vkrAccount.PrimaryInformation != null)
                {
                    vkrAccount.PrimaryInformationData = SerializationHelper.SerializeObject(vkrAccount.PrimaryInformation);
                }

                // A null or empty Reservations list leaves ReservationsData as it already is on
                // the object.
                if (vkrAccount.Reservations != null && vkrAccount.Reservations.Count > 0)
                {
                    vkrAccount.ReservationsData = SerializationHelper.SerializeObject(vkrAccount.Reservations);
                }

                if (existingVkrAccount != null)
                {
                    // Taking the stored row's ID makes UpdateAsync replace that row instead of
                    // creating another.
                    vkrAccount.ID = existingVkrAccount.ID;
                    await AttemptAndRetry(() => databaseConnection.UpdateAsync(vkrAccount)).ConfigureAwait(false);
                }
                else
                {
                    await AttemptAndRetry(() => databaseConnection.InsertAsync(vkrAccount)).ConfigureAwait(false);
                }
            }
        }

        #endregion

        #region CampgroundFilterCRUD

        /// <summary>
        /// Rebuilds the three list properties from their serialized text columns; blank columns
        /// leave those lists unset.
        /// </summary>
        public async Task<List<CampgroundFilter>> GetCampgroundFiltersAsync()
        {
            var databaseConnection = await GetDatabaseConnectionAsync<CampgroundFilter>().ConfigureAwait(false);
            var filterList = await AttemptAndRetry(() => databaseConnection.Table<CampgroundFilter>().ToListAsync()).ConfigureAwait(false);

            foreach (var filter in filterList)
            {
                if (!string.IsNullOrEmpty(filter.AccommodationsData))
                {
                    filter.Accommodations = SerializationHelper.DeserializeObject<List<Accommodation>>(filter.AccommodationsData);
                }

                if (!string.IsNullOrEmpty(filter.AmenitiesData))
                {
                    filter.Amenities = SerializationHelper.DeserializeObject<List<Amenity>>(filter.AmenitiesData);
                }

                if (!string.IsNullOrEmpty(filter.SegmentationsData))
                {
                    filter.Segmentations = SerializationHelper.DeserializeObject<List<Campground.SegmentationTypes>>(filter.SegmentationsData);
                }
            }

            return filterList;
        }

        /// <summary>
        /// Loads and deserializes every filter, then returns the one with the given ID, or null.
        /// </summary>
        public async Task<CampgroundFilter> GetCampgroundFilterAsync(int filterId)
        {
            var filterList = await GetCampgroundFiltersAsync();
            CampgroundFilter filter = null;
            if (filterList != null && filterList.Count > 0)
            {
                filter = filterList.Find(f => f.ID == filterId);
            }

            return filter;
        }

        public async Task<bool> FilterExistsAsync(int filterId)
        {
            var c = await GetCampgroundFiltersAsync();
            return c.Exists(f => f.ID == filterId);
        }

        /// <summary>
        /// Inserts only when no stored filter has the same ID, serializing non-empty lists into
        /// their Data columns first. It returns campgroundFilter.ID as it stands after the call:
        /// after an insert, that is whatever ID the insert leaves on the object. When the ID
        /// already existed, nothing is written and the passed ID comes back.
        /// </summary>
        public async Task<int> AddCampgroundFilterAsync(CampgroundFilter campgroundFilter)
        {
            var cf = await GetCampgroundFiltersAsync();
            if (!cf.Exists(f => f.ID == campgroundFilter.ID))
            {
                if (campgroundFilter.Accommodations != null && campgroundFilter.Accommodations.Count > 0)
                {
                    campgroundFilter.AccommodationsData = SerializationHelper.SerializeObject(campgroundFilter.Accommodations);
                }

                if (campgroundFilter.Amenities != null && campgroundFilter.Amenities.Count > 0)
                {
                    campgroundFilter.AmenitiesData = SerializationHelper.SerializeObject(campgroundFilter.Amenities);
                }

                if (campgroundFilter.Segmentations != null && campgroundFilter.Segmentations.Count > 0)
                {
                    campgroundFilter.SegmentationsData = SerializationHelper.SerializeObject(campgroundFilter.Segmentations);
                }

                var databaseConnection = await GetDatabaseConnectionAsync<CampgroundFilter>().ConfigureAwait(false);
                await AttemptAndRetry(() => databaseConnection.InsertAsync(campgroundFilter)).ConfigureAwait(false);
            }

            return campgroundFilter.ID;
        }

        /// <summary>
        /// Removes the row outright by ID after confirming that the filter exists.
        /// </summary>
        public async Task DeleteCampgroundFilterAsync(int filterId)
        {
            var campgroundFilters = await GetCampgroundFiltersAsync();
            var campgroundFilter = campgroundFilters.Find(f => f.ID == filterId);
            if (campgroundFilter != null)
            {
                var databaseConnection = await GetDatabaseConnectionAsync<CampgroundFilter>().ConfigureAwait(false);
                await AttemptAndRetry(() => databaseConnection.Table<CampgroundFilter>().DeleteAsync(c => c.ID == campgroundFilter.ID))
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Writes only when a filter with the same ID is stored; otherwise the call does nothing.
        /// Lists that are null or empty leave their Data columns as they already are on the object.
        /// </summary>
        public async Task UpdateCampgroundFilterAsync(CampgroundFilter campgroundFilter)
        {
            var c = await GetCampgroundFiltersAsync();
            if (c.Exists(f => f.ID == campgroundFilter.ID))
            {
                if (campgroundFilter?.Accommodations != null && campgroundFilter.Accommodations.Count > 0)
                {
                    campgroundFilter.AccommodationsData = SerializationHelper.SerializeObject(campgroundFilter.Accommodations);
                }

                if (campgroundFilter?.Amenities != null && campgroundFilter.Amenities.Count > 0)
                {
                    campgroundFilter.AmenitiesData = SerializationHelper.SerializeObject(campgroundFilter.Amenities);
                }

                if (campgroundFilter?.Segmentations != null && campgroundFilter.Segmentations.Count > 0)
                {
                    campgroundFilter.SegmentationsData = SerializationHelper.SerializeObject(campgroundFilter.Segmentations);
                }

                var databaseConnection = await GetDatabaseConnectionAsync<CampgroundFilter>().ConfigureAwait(false);
                await AttemptAndRetry(() => databaseConnection.UpdateAsync(campgroundFilter)).ConfigureAwait(false);
            }
        }

        #endregion

        #region NotificationCRUD

        /// <summary>
        /// Includes rows flagged Deleted, sorted newest DateAdded first; the initial empty list is
        /// replaced by the query result.
        /// </summary>
        public async Task<List<Models.Notification>> GetNotificationsAsync()
        {
            var retVal = new List<Models.Notification>();

            var databaseConnection = await GetDatabaseConnectionAsync<Models.Notification>().ConfigureAwait(false);
            retVal = await AttemptAndRetry(() => databaseConnection.Table<Models.Notification>().ToListAsync()).ConfigureAwait(false);
            return retVal.OrderByDescending(n => n.DateAdded).ToList();
        }

        /// <summary>
        /// Drops rows with status Deleted but keeps the order the table returns, unlike
        /// GetNotificationsAsync, which sorts.
        /// </summary>
        public async Task<List<Models.Notification>> GetValidNotificationsAsync()
        {
            var retVal = new List<Models.Notification>();

            var databaseConnection = await GetDatabaseConnectionAsync<Models.Notification>().ConfigureAwait(false);
            retVal = await AttemptAndRetry(() => databaseConnection.Table<Models.Notification>().ToListAsync()).ConfigureAwait(false);
            return retVal.Where(n => n.Status != Models.Notification.StatusTypes.Deleted).ToList();
        }

        /// <summary>
        /// Searches all notifications by row ID, including those flagged Deleted; returns null when
        /// none matches.
        /// </summary>
        public async Task<Models.Notification> GetNotificationAsync(int iFilterID)
        {
            var notifications = await GetNotificationsAsync();
            Models.Notification notification = null;
            if (notifications != null && notifications.Count > 0)
            {
                notification = notifications.Find(f => f.ID == iFilterID);
            }

            return notification;
        }

        /// <summary>
        /// Matches on AlertID among every stored notification, including those flagged Deleted.
        /// </summary>
        public async Task<bool> NotificationExistsAsync(string alertId)
        {
            var s = await GetNotificationsAsync();
            return s.Exists(f => f.AlertID == alertId);
        }

        public async Task<bool> NotificationExistsAsync(int notificationId)
        {
            var s = await GetNotificationsAsync();
            return s.Exists(f => f.ID == notificationId);
        }

        /// <summary>
        /// Inserts a notification unless another row already has the same non-blank MessageID, and
        /// only when Title and Message are both non-blank. Returns the new row's ID, or 0 when
        /// nothing was inserted; e.g. a second call with a known MessageID returns 0. A blank
        /// MessageID skips the duplicate check entirely.
        /// </summary>
        public async Task<int> AddNotificationAsync(Models.Notification notification)
        {
            int notificationID = 0;
            var databaseConnection = await GetDatabaseConnectionAsync<Models.Notification>().ConfigureAwait(false);
            Models.Notification existingAlert = null;
            if (!string.IsNullOrWhiteSpace(notification.MessageID))
            {
                existingAlert = await databaseConnection.Table<Models.Notification>().FirstOrDefaultAsync(x => x.MessageID == notification.MessageID);
            }

            if (existingAlert == null || string.IsNullOrWhiteSpace(notification.MessageID))
            {
                if (!string.IsNullOrWhiteSpace(notification.Title) && !string.IsNullOrWhiteSpace(notification.Message))
                {
                    await AttemptAndRetry(() => databaseConnection.InsertAsync(notification)).ConfigureAwait(false);
                    // Reads the ID from the object after InsertAsync; the check below treats 0 as
                    // nothing added.
                    notificationID = notification.ID;
                }
            }

            if (notificationID != 0)
            {
                // Sends newNotificationReceived through MessagingCenter, with this object as the
                // sender, only after an insert, so subscribers hear of new rows and not of skipped
                // duplicates.
                MessagingCenter.Send(this, "newNotificationReceived");
            }

            return notificationID;
        }

        /// <summary>
        /// Matches by ID among all notifications and marks the row Deleted;
        /// GetValidNotificationsAsync then leaves it out, while GetNotificationsAsync still returns
        /// it.
        /// </summary>
        public async Task DeleteNotificationAsync(int notificationId)
        {
            var notifications = await GetNotificationsAsync();
            var notification = notifications.Find(f => f.ID == notificationId);
            if (notification != null)
            {
                notification.Status = Models.Notification.StatusTypes.Deleted; // Flag as deleted rather than removing the row
                var databaseConnection = await GetDatabaseConnectionAsync<Models.Notification>().ConfigureAwait(false);
                await AttemptAndRetry(() => databaseConnection.UpdateAsync(notification)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Removes the row outright, unlike DeleteNotificationAsync, which only flags it.
        /// </summary>
        public async Task PurgeNotificationAsync(int notificationId)
        {
            var notifications = await GetNotificationsAsync();
            var notification = notifications.Find(f => f.ID == notificationId);
            if (notification != null)
            {
                var databaseConnection = await GetDatabaseConnectionAsync<Models.Notification>().ConfigureAwait(false);
                await AttemptAndRetry(() => databaseConnection.Table<Models.Notification>().DeleteAsync(n => n.ID == notification.ID))
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Updates only when a row with the same ID is stored; unknown IDs are ignored.
        /// </summary>
        public async Task UpdateNotificationAsync(Models.Notification notification)
        {
            var n = await GetNotificationsAsync();
            if (n.Exists(f => f.ID == notification.ID))
            {
                var databaseConnection = await GetDatabaseConnectionAsync<Models.Notification>().ConfigureAwait(false);
                await AttemptAndRetry(() => databaseConnection.UpdateAsync(notification)).ConfigureAwait(false);
            }
        }

        #endregion

        #region AppPreferencesCRUD

        /// <summary>
        /// Returns the whole AppPreference table; every typed setting read and write starts here,
        /// through GetAppPreferenceAsync.
        /// </summary>
        public async Task<List<AppPreference>> GetAppPreferencesAsync()
        {
            var databaseConnection = await GetDatabaseConnectionAsync<AppPreference>().ConfigureAwait(false);
            return await AttemptAndRetry(() => databaseConnection.Table<AppPreference>().ToListAsync()).ConfigureAwait(false);
        }

        /// <summary>
        /// Compares keys ignoring case via ToLower; a stored row with a null Key throws.
        /// </summary>
        public async Task<bool> AppPreferenceExistsAsync(string key)
        {
            var appPreferences = await GetAppPreferencesAsync();
            return appPreferences.Exists(a => a.Key.ToLower() == key.ToLower());
        }

        /// <summary>
        /// Returns the first row whose key matches ignoring case, or null for an empty table or no
        /// match; GetPropertyAsync and SetPropertyAsync pass the enum member name.
        /// </summary>
        public async Task<AppPreference> GetAppPreferenceAsync(string key)
        {
            var appPreferences = await GetAppPreferencesAsync();
            AppPreference appPreference = null;
            if (appPreferences != null && appPreferences.Count > 0)
            {
                appPreference = appPreferences.Find(a => a.Key.ToLower() == key.ToLower());
            }

            return appPreference;
        }

        /// <summary>
        /// This overload takes an AppPreference and updates that row only when its ID is already
        /// stored.
        /// </summary>
        public async Task UpdateNotificationAsync(AppPreference appPreference)
        {
            var appPreferences = await GetAppPreferencesAsync();
            if (appPreferences.Exists(a => a.ID == appPreference.ID))
            {
                var databaseConnection = await GetDatabaseConnectionAsync<AppPreference>().ConfigureAwait(false);
                await AttemptAndRetry(() => databaseConnection.UpdateAsync(appPreference)).ConfigureAwait(false);
            }
        }

        #endregion

        #region Extended Methods

        // Clears the favorites and subscriptions of the user
        public static async Task RemoveSubscriptionsAndFavoritesAsync(ContentProfile contentProfile, DeviceProfile deviceProfile)
        {
            // Works through the app-wide Preferences instance rather than a particular object, and
            // builds its own CampgroundsBLL and PushNotificationsBLL from the given profiles.
            CampgroundsBLL _campgroundsBLL = new CampgroundsBLL(contentProfile);
            PushNotificationsBLL _pushNotificationsBLL = new PushNotificationsBLL(deviceProfile, contentProfile);

            // Update favorite status
            var favorites = await RenvedorApp.Current.Preferences.GetFavoriteCampgroundsAsync();
            // Clears IsFavorite on each campground object that GetCampgroundAsync returns,
            // skipping campgrounds it cannot find; nothing in this method saves those objects.
            foreach (FavoriteCampground campground in favorites)
            {
                //Check To Make Sure Campground Exists in DataBase
                Campground _campground = await _campgroundsBLL.GetCampgroundAsync(campground.CampgroundID, false);
                if (_campground != null)
                    _campground.IsFavorite = false;
            }

            // Soft-deletes the favorites after the loop above has read them.
            await RenvedorApp.Current.Preferences.DeleteAllFavoriteCampgroundsAsync();

            // Remove subscribed
            var subscriptions = await RenvedorApp.Current.Preferences.GetSubscribedCampgroundsAsync();
            // Subscriptions are read before DeleteAllSubscribedCampgroundsAsync removes the rows
            // below, so this loop still sees them.
            foreach (var subscription in subscriptions)
            {
                //Check To Make Sure Campground Exists in DataBase
                Campground _campground = await _campgroundsBLL.GetCampgroundAsync(subscription.CampgroundID, false);
                if (_campground != null)
                    _campground.IsSubscribed = false;
            }

            // Remove subscribed from server
            PushNotificationsBLL.UnsubscribeFromAll();

            // Remove campground notification preferences
            await _pushNotificationsBLL.DeleteAllCampgroundNotificationPreferencesAsync();

            // Local subscription rows are removed only after the unsubscribe and
            // preference-deletion calls above; last, every notification preference is set to
            // SubscriptionType.None.
            await RenvedorApp.Current.Preferences.DeleteAllSubscribedCampgroundsAsync();
            await _pushNotificationsBLL.UpdateAllNotificationPreferencesAsync(PushNotificationsBLL.SubscriptionType.None);
        }

        #endregion

        #region Filter Availability CRUD

        /// <summary>
        /// Reads the stored search-availability filter and returns null when its table is empty.
        /// Otherwise it builds a filter from the first row and attaches children from the Children
        /// table, or an empty list when there are none. The first connection is closed before the
        /// second is requested.
        /// </summary>
        public async Task<SearchAvailability> GetSearchAvailabiltyFilter()
        {
            var databaseConnection = await GetDatabaseConnectionAsync<Models.Objects.SQLite.SearchAvailability>().ConfigureAwait(false);
            List<Models.Objects.SQLite.SearchAvailability> SAFilterList = await AttemptAndRetry(() => databaseConnection.Table<Models.Objects.SQLite.SearchAvailability>().ToListAsync());
            await databaseConnection.CloseAsync();

            if (SAFilterList?.Count == 0)
            {
                return null;
            }

            databaseConnection = await GetDatabaseConnectionAsync<Models.Objects.SQLite.Children>().ConfigureAwait(false);
            List<Models.Objects.SQLite.Children> children = await AttemptAndRetry(() => databaseConnection.Table<Models.Objects.SQLite.Children>().ToListAsync());

            // Only the first row is used; UpdateSearchAvailabilityFilter writes a single row,
            // inserting only into an empty table.
            var filter = SearchAvailabilityFactory.ConstructSearchAvailability(SAFilterList[0]);
            filter.Children = children != null && children.Any() ? SearchAvailabilityFactory.ConvertSQLiteChildrenToChildren(children) : new List<Children>();

            return filter;
        }

        /// <summary>
        /// Adding and updating are one operation, because the update inserts when the table is
        /// empty.
        /// </summary>
        public async Task AddSearchAvailabilityFilter(SearchAvailability searchAvailabilityFilter)
        {
            await UpdateSearchAvailabilityFilter(searchAvailabilityFilter);
        }

        /// <summary>
        /// When the filter has children, the whole stored Children table is replaced with them:
        /// delete all, then insert each. When it has none, the stored children are kept. The filter
        /// is then saved as a single row: an insert if the table is empty, otherwise UpdateAsync on
        /// the newly built object, which targets the row with that object's primary key.
        /// </summary>
        public async Task UpdateSearchAvailabilityFilter(SearchAvailability searchAvailabilityFilter)
        {
            SQLiteAsyncConnection databaseConnection = null;
            if (searchAvailabilityFilter.Children != null && searchAvailabilityFilter.Children.Any())
            {
                databaseConnection = await GetDatabaseConnectionAsync<Models.Objects.SQLite.Children>().ConfigureAwait(false);
                List<Models.Objects.SQLite.Children> children = await AttemptAndRetry(() => databaseConnection.Table<Models.Objects.SQLite.Children>().ToListAsync());
                if (children != null && children.Any())
                {
                    await AttemptAndRetry(() => databaseConnection.DeleteAllAsync<Models.Objects.SQLite.Children>());
                }

                foreach (var child in searchAvailabilityFilter.Children)
                {
                    await AttemptAndRetry(() => databaseConnection.InsertAsync(child));
                }

                await databaseConnection.CloseAsync();
            }

            // save search availability filter
            databaseConnection = await GetDatabaseConnectionAsync<Models.Objects.SQLite.SearchAvailability>().ConfigureAwait(false);
            List<Models.Objects.SQLite.SearchAvailability> SAFilterList = await AttemptAndRetry(() => databaseConnection.Table<Models.Objects.SQLite.SearchAvailability>().ToListAsync());

            var seachAvailability = SearchAvailabilityFactory.ConstructSearchAvailability(searchAvailabilityFilter);
            if (SAFilterList != null && SAFilterList.Count == 0)
            {
                await databaseConnection.InsertAsync(seachAvailability);
            }
            else
            {
                await databaseConnection.UpdateAsync(seachAvailability);
            }
        }

        /// <summary>
        /// Deletes every filter row and then every stored child, closing each connection after its
        /// deletes. If the filter table is already empty it returns early, and the children are not
        /// touched.
        /// </summary>
        public async Task DeleteSearchAvailabilityFilter()
        {
            var databaseConnection = await GetDatabaseConnectionAsync<Models.Objects.SQLite.SearchAvailability>().ConfigureAwait(false);
            List<Models.Objects.SQLite.SearchAvailability> SAFilterList = await AttemptAndRetry(() => databaseConnection.Table<Models.Objects.SQLite.SearchAvailability>().ToListAsync());
            if (SAFilterList != null && !SAFilterList.Any())
            {
                return;
            }

            foreach (var seachAvailability in SAFilterList)
            {
                await AttemptAndRetry(() => databaseConnection.DeleteAsync(seachAvailability));
            }

            await databaseConnection.CloseAsync();
            databaseConnection = await GetDatabaseConnectionAsync<Models.Objects.SQLite.Children>().ConfigureAwait(false);

            List<Models.Objects.SQLite.Children> children = await AttemptAndRetry(() => databaseConnection.Table<Models.Objects.SQLite.Children>().ToListAsync());
            if (children != null && !children.Any())
            {
                return;
            }

            foreach (var child in children)
            {
                await AttemptAndRetry(() => databaseConnection.DeleteAsync(child));
            }

            await databaseConnection.CloseAsync();
        }

        #endregion

        #region Favorite Campground List

        /// <summary>
        /// Builds list items for active favorites, with distances measured from the saved nearby
        /// location. Favorites whose campground cannot be loaded are skipped, and a null favorites
        /// list gives an empty result.
        /// </summary>
        public async Task<List<CampgroundListItemViewModel>> GetFavoriteCampgroundsAsync(ContentProfile contentProfile, DeviceProfile deviceProfile)
        {
            // Campground coordinates are parsed with the en-US number format, so a '.' decimal
            // point is read the same whatever the device culture.
            IFormatProvider _formatProvider = new System.Globalization.CultureInfo("en-US").NumberFormat;

            Position _currentLocation = null;
            Position _defaultLocation = new Position(39.833333, -98.583333, 0);

            var position = await LocationNearbyLatLong().ConfigureAwait(false);
            // LocationNearbyLatLong always returns a Position, so the check turns on the
            // coordinates: a zero in either one, e.g. an unset (0, 0), switches to the fixed
            // default position.
            if (position != null && (position.Latitude == 0 || position.Longitude == 0))
            {
                if (_currentLocation == null)
                {
                    _currentLocation = _defaultLocation;
                }
            }
            else
            {
                _currentLocation = position;
            }

            var resultList = new List<CampgroundListItemViewModel>();

            var favoriteList = await GetFavoriteCampgroundsAsync(false).ConfigureAwait(false);
            if (favoriteList == null)
            {
                return resultList;
            }

            CampgroundsBLL _cBLL = new CampgroundsBLL(contentProfile);

            Haversine haversine = new Haversine();
            foreach (var favorite in favoriteList)
            {
                var campground = await _cBLL.GetCampgroundAsync(favorite.CampgroundID, false).ConfigureAwait(false);
                if (campground != null)
                {
                    var camgroundPosition = new Position()
                    {
                        Latitude = Convert.ToDouble(campground.Latitude, _formatProvider),
                        Longitude = Convert.ToDouble(campground.Longitude, _formatProvider)
                    };

                    // The distance is computed in the unit given by the stored DistanceType;
                    // IsFavorite is set because every item here comes from the active favorites
                    // list.
                    campground.DistanceFromCurrentLocation = haversine.Distance(_currentLocation, camgroundPosition, await RenvedorApp.Current.Preferences.DistanceType());
                    campground.IsFavorite = true;
                    // DistanceType is read again for the list item, so it is fetched twice for
                    // each favorite.
                    resultList.Add(CampgroundListItemViewModelFactory.Construct(campground, PhotoHelper.GetPhotoRequestMaxWidth(deviceProfile), await RenvedorApp.Current.Preferences.DistanceType().ConfigureAwait(false), true, DistanceFromLocationType.Current));
                }
            }

            return resultList;
        }

        #endregion

        #region Home Prompts

        /// <summary>
        /// Builds the home screen prompts in a fixed order: push notifications, location, content
        /// update, Vkr renewal, app review. Each is added only when its conditions hold. An unset
        /// last-shown date reads as DateTime.MinValue, which passes every shown-long-enough-ago
        /// test. Nothing here records that a prompt was shown; the DateLastShown setters do that.
        /// </summary>
        public async Task<List<PromptItem>> GetHomePromptsItems(DeviceProfile deviceProfile)
        {
            var homePromptList = new List<PromptItem>();

            // The date is tested first, so the INotificationManager call is skipped when the push
            // prompt was shown within the last 7 days; the prompt appears only when notifications
            // are also not allowed.
            if (await DateLastShownPushNotificationPrompt() < DateTime.Now.AddDays(-7) && !await DependencyService.Get<INotificationManager>().IsNotificationsAllowed())
            {
                var pushNotificationsPrompt = new PromptItem
                {
                    Id = PromptType.PushNotification,
                    Title = AppResources.Preferences_Notifications_Dialog_Prompt_Header,
                    Message = AppResources.Preferences_Notifications_Dialog_Prompt_Text,
                    IconCode = "\uf8fa" // fa-bell-slash
                };
                homePromptList.Add(pushNotificationsPrompt);
            }

            // The location prompt needs all three: permission not Granted, last shown more than 7
            // days ago, and the OS location prompt not yet shown.
            var locationPermission = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>().ConfigureAwait(false);
            if (locationPermission != PermissionStatus.Granted)
            {
                if (await DateLastShownGPSTrackingPrompt() < DateTime.Now.AddDays(-7) && !await HasShownOSLocationEnablePrompt())
                {
                    var locationPrompt = new PromptItem
                    {
                        Id = PromptType.Location,
                        Title = AppResources.Preferences_Location_Header,
                        Message = AppResources.Preferences_Location_Message,
                        IconCode = "\uF3C5"
                    };
                    homePromptList.Add(locationPrompt);
                }
            }

            var contentUpdatesDateLimit = 7;
            // The content update decision belongs to CampgroundHelper, with a 7-day limit; a null
            // result means no prompt.
            var contentUpdatePrompt = await CampgroundHelper.GetContentUpdatePrompt(contentUpdatesDateLimit);
            if (contentUpdatePrompt != null)
            {
                homePromptList.Add(contentUpdatePrompt);
            }

            // The renewal check runs only with a stored primary Vkr card ID and a rewards account
            // whose ExpirationDate has been set.
            var vkrPrimaryCardID = await PrimaryVkrCardID();
            if (!string.IsNullOrWhiteSpace(vkrPrimaryCardID))
            {
                var user = await RenvedorApp.Current.GetUser(deviceProfile, _contentProfile);
                if (user != null && user.CurrentRewardsAccount != null && user.CurrentRewardsAccount.ExpirationDate != DateTime.MinValue)
                {
                    // TimeSpan.Days keeps whole days and truncates toward zero: 10.5 days ahead
                    // gives 10, 12 hours ahead gives 0, and 2.5 days past gives -2.
                    var daysTillExpiration = user.CurrentRewardsAccount.ExpirationDate.Subtract(DateTime.Now).Days;

                    // Renewal prompts come at least 30 days apart and only within 90 days of
                    // expiry (daysTillExpiration < 91): e.g. 95 days left gives no prompt, while
                    // 90 does.
                    var vkrRenewalPrompt = await DateLastShownRenewVKRPrompt() < DateTime.Now.AddDays(-30);
                    var vkrRenewalWindow = daysTillExpiration < 91;
                    if (vkrRenewalPrompt && vkrRenewalWindow)
                    {
                        // If the membership has expired, just tell them, otherwise tell them how long until it expires
                        if (daysTillExpiration <= 0)
                        {
                            // A daysTillExpiration of 0 or less, which includes an expiry later
                            // today, uses the expired message with no day count.
                            var vkrPromptItem = new PromptItem
                            {
                                Id = PromptType.VkrRenewal,
                                Title = AppResources.Preferences_Vkr_Prompt_Title,
                                Message = AppResources.Preferences_Vkr_Prompt_Expired_Message,
                                IconCode = "\uf005", //fa-star
                                YesButtonText = AppResources._renew,
                                NoButtonText = AppResources._not_now
                            };
                            homePromptList.Add(vkrPromptItem);
                        }
                        else
                        {
                            // The expiring message is formatted with the day count, e.g. 10 for an
                            // expiry 10.5 days away.
                            var vkrPromptItem = new PromptItem
                            {
                                Id = PromptType.VkrRenewal,
                                Title = AppResources.Preferences_Vkr_Prompt_Title,
                                Message = string.Format(AppResources.Preference_Vkr_Prompt_Expiring_Message, daysTillExpiration),
                                IconCode = "\uf005", //fa-star
                                YesButtonText = AppResources._renew,
                                NoButtonText = AppResources._not_now
                            };
                            homePromptList.Add(vkrPromptItem);
                        }
                    }
                }
            }

            // App Review - Only ask once the application has been launched at least 5 times, and at most once a year
            if (await AppLaunchCount() > 4 && (await DateLastShownAppReviewPrompt() == DateTime.MinValue || await DateLastShownAppReviewPrompt() < DateTime.Now.AddDays(-365)))
            {
                // A launch count above 4 means at least 5 launches, and the date test passes for a
                // prompt never shown or one shown more than 365 days ago; this item is the
                // AppReview prompt.
                var vkrPromptItem = new PromptItem
                {
                    Id = PromptType.AppReview,
                    Title = AppResources.Prompt_Review_Title,
                    Message = AppResources.Prompt_Review_Message,
                    IconCode = "\uf118", //fa-smile-o
                    YesButtonText = AppResources.Prompt_Review_Yes,
                    NoButtonText = AppResources.Prompt_Review_No
                };
                homePromptList.Add(vkrPromptItem);
            }

            // An empty list means no prompt qualified.
            return homePromptList;
        }

        #endregion

        /// <summary>
        /// Keys are stored by member name, not by number, because GetPropertyAsync and
        /// SetPropertyAsync use Convert.ToString(key), which for an enum gives e.g.
        /// "TOS_AGREEMENT". Renaming a member therefore points it at a different row, and the old
        /// value reads as the default; renumbering does not affect stored data.
        /// </summary>
        public enum PreferenceKeys
        {
            FIRST_RUN_COMPLETE = 0,
            WIFI_ONLY_UPDATES = 1,
            SHOWN_PUSH_NOTIFICATIONS_PROMPT = 2,
            SHOWN_IOS_OS_PUSH_NOTIFICATION_PROMPT = 3,
            RECEIVE_PUSH_NOTIFICATIONS = 4,
            RECEIVE_PUSH_NOTIFICATIONS_NATIONAL = 5,
            RECEIVE_FAVORITE_HOTDEAL_UPDATES = 6,
            RECEIVE_FAVORITE_EVENTS_UPDATES = 7,
            RECEIVE_EMERGENCY_ALERTS = 8,
            TOS_AGREEMENT = 9,
            WIZARD_COMPLETED = 10,
            USE_KILOMETERS_FOR_DISTANCE = 11,
            USE_CELSIUS_FOR_TEMPERATURE = 12,
            DATELASTSHOWN_PUSHNOTIFICATIONS_PROMPT = 13,
            DATELASTSHOWN_RENEW_VKR_PROMPT = 14,
            DATELASTSHOWN_GPSTRACKING_PROMPT = 15,
            DATELASTSHOWN_APPREVIEW_PROMPT = 16,
            HAS_SHOWN_LOCATION_PROMPT = 17,
            LOCATION_ENABLED = 18,
            LOCATION_NEARBY = 19,
            LOCATION_NEARBY_LATITUDE = 20,
            LOCATION_NEARBY_LONGITUDE = 21,
            DATELASTUPDATE_LOCATION = 22,
            DATELASTSHOWN_CONTENTUPDATE_PROMPT = 23,
            PROFILE_IMAGE = 24,
            PROFILE_IMAGE_DATE_UPDATED = 25,
            AUTH_TOKEN = 26,
            AUTH_TOKEN_EXPIRES = 27,
            LOGGED_IN_USER_ID = 28,
            PRIMARY_VKR_ACCOUNT_ID = 29,
            APP_LAUNCH_COUNT = 30,
            DATE_LAST_FETCH_REMOTE_CONFIG = 31,
            DATE_LAST_ACCOUNT_UPDATE = 32,
            SUBSCRIBED_CAMPGROUND = 33,
            SHOW_NOTIFICATION_PROMPT = 34
        }
    }
}
