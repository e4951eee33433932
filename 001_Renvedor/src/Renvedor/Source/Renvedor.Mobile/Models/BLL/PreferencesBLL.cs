/*
 * Stores the mobile app's local data in a SQLite file through sqlite-net: preferences, favorite
 * and recently viewed campgrounds, VkrAccount records, saved campground filters and notifications.
 * Every method opens its own short-lived connection to the path held by the current
 * ContentProfile, so the only state shared between calls is that profile and the database file
 * itself. FirstRun must run before any read or write, because it creates the folder, the file and
 * the tables. CheckUpdates then adds columns that older files lack. The entity-specific methods
 * read whole tables into memory, check for duplicates or existence there, and only then call the
 * generic Add, Update or Delete helpers.
 */
using Renvedor.MobileApplicationV3.Models;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Renvedor.Mobile.Models
{
    public class PreferencesBLL
    {
        #region Types

        /// <summary>
        /// The members carry explicit int values, so reordering them does not change the numbers
        /// they map to.
        /// </summary>
        public enum DataUsageSettingTypes : int
        {
            WifiOnly = 0,
            Any = 1
        }

        #endregion Types

        #region Fields

        /// <summary>
        /// Supplies AppDataLocation and SqlLiteLocation. Each method reads SqlLiteLocation when it
        /// opens its connection, so swapping the profile redirects every later call to the new
        /// file.
        /// </summary>
        private ContentProfile _cpProfile;

        #endregion Fields

        #region Constructors

        public PreferencesBLL(ContentProfile cpProfile)
        {
            _cpProfile = cpProfile;
        }

        public PreferencesBLL(IContentProfileFactory cpProfileFactory)
        {
            // The factory's Construct result becomes the profile for this instance's whole
            // lifetime, unless UpdateContentProfile replaces it.
            _cpProfile = cpProfileFactory.Construct();
        }

        #endregion Constructors

        public void UpdateContentProfile(IContentProfileFactory cpProfileFactory)
        {
            // Later calls use the new profile, but connections that are already open are not
            // affected. No method keeps a connection open between calls.
            _cpProfile = cpProfileFactory.Construct();
        }

        public void UpdateContentProfile(ContentProfile cpProfile)
        {
            _cpProfile = cpProfile;
        }

        public void FirstRun(UserPreference upPreference)
        {
            // The folder is created first because SQLite can create the database file but not
            // missing parent directories.
            if (!Directory.Exists(_cpProfile.AppDataLocation))
            {
                Directory.CreateDirectory(_cpProfile.AppDataLocation);
            }

            // Tables are created only when the file is absent. If the file already exists with
            // some tables missing, they are not created here.
            if (!File.Exists(_cpProfile.SqlLiteLocation))
            {
                // Create opens its connection with the default flags, which include Create, so the
                // first call makes the file. The ReadWrite-only connections used by Add need the
                // file to exist already.
                Create<AppPreference>();
                Create<UserPreference>();
                Create<FavoriteCampground>();
                Create<RecentCampground>();
                Create<VkrAccount>();
                Create<CampgroundFilter>();
                Create<Notification>();
            }

            // The preference row is inserted on every call, even when the file already existed.
            Add<UserPreference>(upPreference);
        }

        /// <summary>
        /// Brings an older database file up to the current schema by adding missing text columns.
        /// Each column has its own try block, so a failure while checking or altering one column
        /// does not skip the ones after it. Exceptions are swallowed. Because of the existence
        /// checks, calling this repeatedly leaves an up-to-date file unchanged.
        /// </summary>
        public void CheckUpdates()
        {
            try
            {
                if (!ColumnExistsInTable("Notification", "VkrAccountNumber"))
                {
                    AlterTable("Notification", "VkrAccountNumber");
                }
            }
            catch (Exception e)
            {
            }

            try
            {
                if (!ColumnExistsInTable("VkrAccount", "ObveTiaRedeemToken"))
                {
                    AlterTable("VkrAccount", "ObveTiaRedeemToken");
                }
            }
            catch (Exception e)
            {
            }

            try
            {
                if (!ColumnExistsInTable("Notification", "Data"))
                {
                    AlterTable("Notification", "Data");
                }
            }
            catch (Exception e)
            {
            }

            try
            {
                if (!ColumnExistsInTable("Notification", "DeepLink"))
                {
                    AlterTable("Notification", "DeepLink");
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// The table layout comes from the mapping sqlite-net reads from T. The connection's flags
        /// allow the file to be created if it is missing.
        /// </summary>
        public void Create<T>()
        {
            using (var connection = new SQLiteConnection(_cpProfile.SqlLiteLocation))
            {
                connection.CreateTable<T>();
                connection.Close();
                connection.Dispose();
            }
        }

        /// <summary>
        /// The connection is opened ReadWrite without the Create flag, so this fails if FirstRun
        /// has not yet created the file.
        /// </summary>
        public void Add<T>(T oObject)
        {
            using (var connection = new SQLiteConnection(_cpProfile.SqlLiteLocation, SQLiteOpenFlags.ReadWrite, true))
            {
                connection.Insert(oObject);
                connection.Close();
                connection.Dispose();
            }
        }

        public void Update<T>(T oObject)
        {
            using (var connection = new SQLiteConnection(_cpProfile.SqlLiteLocation, SQLiteOpenFlags.ReadWrite, true))
            {
                connection.Update(oObject);
                connection.Close();
                connection.Dispose();
            }
        }

        /// <summary>
        /// Updates every item in the list through a single UpdateAll call on one connection,
        /// instead of one connection per item.
        /// </summary>
        public void Update<T>(List<T> oObject)
        {
            using (var connection = new SQLiteConnection(_cpProfile.SqlLiteLocation, SQLiteOpenFlags.ReadWrite, true))
            {
                connection.UpdateAll(oObject);
                connection.Close();
                connection.Dispose();
            }
        }

        public void Delete<T>(T oObject)
        {
            using (var connection = new SQLiteConnection(_cpProfile.SqlLiteLocation))
            {
                connection.Delete(oObject);
                connection.Close();
                connection.Dispose();
            }
        }

        /// <summary>
        /// A null list is ignored. Items are deleted one at a time on a shared connection, and this
        /// method uses no explicit transaction.
        /// </summary>
        public void Delete<T>(List<T> oObject)
        {
            using (var connection = new SQLiteConnection(_cpProfile.SqlLiteLocation))
            {
                if (oObject != null)
                {
                    foreach (var item in oObject)
                    {
                        connection.Delete(item);
                    }
                }
                connection.Close();
                connection.Dispose();
            }
        }

        /// <summary>
        /// Adds a nullable text column. Both names go through QuoteIdentifier, so a name such as
        /// my"col is sent as "my""col". The new column is empty for rows that already exist.
        /// </summary>
        public void AlterTable(string sTableName, string sColumnName)
        {
            using (var connection = new SQLiteConnection(_cpProfile.SqlLiteLocation))
            {
                connection.Execute("ALTER TABLE " + QuoteIdentifier(sTableName) + " ADD COLUMN " + QuoteIdentifier(sColumnName) + " text;");
                connection.Close();
                connection.Dispose();
            }
        }

        public bool ColumnExistsInTable(string sTableName, string sColumnName)
        {
            bool bExists = true;
            using (var connection = new SQLiteConnection(_cpProfile.SqlLiteLocation))
            {
                bExists = connection.Query<TableInfoRecord>("PRAGMA table_info(" + QuoteIdentifier(sTableName) + ")").Exists(x => x.name == sColumnName);
            }

            return bExists;
        }

        public bool TableExists(string sTableName)
        {
            using (var connection = new SQLiteConnection(_cpProfile.SqlLiteLocation))
            {
                var tableInfo = connection.Query<TableInfoRecord>("PRAGMA table_info(" + QuoteIdentifier(sTableName) + ")");
                if (tableInfo != null && tableInfo.Count > 0)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Wraps the name in double quotes and doubles any quote inside it, so the name is read as
        /// a single identifier. A null name becomes the empty identifier "".
        /// </summary>
        private static string QuoteIdentifier(string sName)
        {
            return "\"" + (sName ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }

        public string GetDatabasePath()
        {
            var path = "";

            using (var connection = new SQLiteConnection(_cpProfile.SqlLiteLocation))
            {
                var databaseList = connection.Query<DatabaseList>("PRAGMA database_list");
                if (databaseList != null && databaseList.Count > 0)
                {
                    path = databaseList[0].file;
                }
            }

            return path;
        }

        #region Get Methods
        /// <summary>
        /// Returns the rows newest-viewed first. TrimRecentCampgrounds relies on this order to
        /// decide which rows to drop.
        /// </summary>
        public List<RecentCampground> GetRecentCampgrounds()
        {
            var recentCamgrounds = new List<RecentCampground>();
            using (var connection = new SQLiteConnection(_cpProfile.SqlLiteLocation, SQLiteOpenFlags.ReadOnly, true))
            {
                recentCamgrounds = connection.Table<RecentCampground>().ToList();
                connection.Close();
                connection.Dispose();
            }

            if (recentCamgrounds != null)
            {
                recentCamgrounds = recentCamgrounds.OrderByDescending(e => e.DateViewed).ToList();
            }

            return recentCamgrounds;
        }

        public List<FavoriteCampground> GetFavoriteCampgrounds()
        {
            var favoriteCampgrounds = new List<FavoriteCampground>();
            using (var connection = new SQLiteConnection(_cpProfile.SqlLiteLocation, SQLiteOpenFlags.ReadOnly, true))
            {
                favoriteCampgrounds = connection.Table<FavoriteCampground>().ToList();
                connection.Close();
                connection.Dispose();
            }

            return favoriteCampgrounds;
        }

        /// <summary>
        /// Read errors are swallowed, in which case the list stays empty. Each returned account's
        /// Password has been passed through DecryptString, and its *Data text columns have been
        /// deserialized into object properties. Because of this, callers that save an account must
        /// hand back a plaintext password, which AddVkrAccount and UpdateVkrAccount encrypt again.
        /// </summary>
        public List<VkrAccount> GetVkrAccounts()
        {
            var vkrAccounts = new List<VkrAccount>();
            using (var connection = new SQLiteConnection(_cpProfile.SqlLiteLocation, SQLiteOpenFlags.ReadOnly, true))
            {
                try
                {
                    vkrAccounts = connection.Table<VkrAccount>().ToList();
                }
                catch (Exception e)
                {
                }
                finally
                {
                    connection.Close();
                    connection.Dispose();
                }
            }

            Renvedor.Core.Core.Models.Security.SimpleAES p = null;

            // A new SimpleAES instance is created for each account. The loop runs zero times when
            // no rows were read.
            foreach (VkrAccount a in vkrAccounts)
            {
                p = new Renvedor.Core.Core.Models.Security.SimpleAES();
                a.Password = p.DecryptString(a.Password);

                if (!string.IsNullOrEmpty(a.PrimaryInformationData))
                {
                    a.PrimaryInformation = Helpers.SerializationHelper.DeserializeObject<PrimaryInformation>(a.PrimaryInformationData);
                }

                if (!string.IsNullOrEmpty(a.RecentReservationsData))
                {
                    a.RecentReservations = Helpers.SerializationHelper.DeserializeObject<List<ReservationDetail>>(a.RecentReservationsData);

                    // Stored reservations are split by Status. For example, three stored entries
                    // with one marked "Cancelled" leave RecentReservations with two and
                    // CancelledReservations with one. UpdateVkrAccount joins the two lists again
                    // before saving.
                    if (a.RecentReservations != null && a.RecentReservations.Count > 0)
                    {
                        a.CancelledReservations = a.RecentReservations.Where(rr => rr.Status == "Cancelled").ToList();
                        a.RecentReservations = a.RecentReservations.Where(rr => rr.Status != "Cancelled").ToList();
                    }
                }

                if (!string.IsNullOrEmpty(a.UpcomingReservationsData))
                {
                    a.UpcomingReservations = Helpers.SerializationHelper.DeserializeObject<List<ReservationDetail>>(a.UpcomingReservationsData);
                }
            }

            return vkrAccounts;
        }
        #endregion Get Methods

        #region Preferences Methods
        /// <summary>
        /// Reads the row whose primary key is 1. sqlite-net's Get throws when no such row exists,
        /// and this method does not catch that.
        /// </summary>
        public UserPreference GetUserPreferences()
        {
            UserPreference uPref = null;
            using (var connection = new SQLiteConnection(_cpProfile.SqlLiteLocation, SQLiteOpenFlags.ReadOnly, true))
            {
                uPref = connection.Get<UserPreference>(1);
                connection.Close();
                connection.Dispose();
            }

            return uPref;
        }

        public AppPreference GetAppPreferences()
        {
            AppPreference aPref = null;
            using (var connection = new SQLiteConnection(_cpProfile.SqlLiteLocation, SQLiteOpenFlags.ReadOnly, true))
            {
                // Loads the whole table only to count its rows. When the table is empty, the
                // method returns null instead of calling Get.
                if (connection.Table<AppPreference>().ToList().Count > 0)
                {
                    aPref = connection.Get<AppPreference>(1);
                }

                connection.Close();
                connection.Dispose();
            }

            return aPref;
        }

        #endregion Preferences Methods
        #region Favorites
        /// <summary>
        /// Reads every favorite and matches on CampgroundID, not on the row's key.
        /// </summary>
        public bool FavoriteExists(int iCampgroundID)
        {
            return GetFavoriteCampgrounds().Exists(f => (f.CampgroundID == iCampgroundID));
        }

        /// <summary>
        /// Uniqueness is enforced here by CampgroundID. Adding an ID that is already a favorite
        /// does nothing.
        /// </summary>
        public void AddFavoriteCampground(int iCampgroundID)
        {
            var favorites = GetFavoriteCampgrounds();
            var favorite = new FavoriteCampground()
            {
                CampgroundID = iCampgroundID,
            };

            if (!favorites.Exists(f => (f.CampgroundID == iCampgroundID)))
            {
                Add(favorite);
            }
        }

        /// <summary>
        /// Removes the first row matching the campground ID. Any further matching rows stay.
        /// </summary>
        public void DeleteFavoriteCampground(int iCampgroundID)
        {
            var favorite = GetFavoriteCampgrounds().Find(f => (f.CampgroundID == iCampgroundID));
            if (favorite != null)
            {
                Delete(favorite);
            }
        }
        #endregion Favorites
        #region Recents
        /// <summary>
        /// Touching a campground that is already in the list refreshes its DateViewed instead of
        /// adding a second row. A new campground is inserted. The list is trimmed afterwards in
        /// either case.
        /// </summary>
        public void AddRecentCampground(int iCampgroundID)
        {
            var recents = GetRecentCampgrounds();
            var recent = new RecentCampground()
            {
                CampgroundID = iCampgroundID,
                DateViewed = DateTime.Now,
            };

            var campExists = recents.Exists(c => (c.CampgroundID == iCampgroundID));

            if (recents.Count() > 0 && campExists)
            {
                // SingleOrDefault throws if more than one row shares this CampgroundID.
                recent = recents.Where(c => (c.CampgroundID == iCampgroundID)).SingleOrDefault();
                if (recent != null)
                {
                    recent.DateViewed = DateTime.Now;
                    Update<RecentCampground>(recent);
                }
            }
            else
            {
                Add(recent);
            }

            TrimRecentCampgrounds();
        }

        public void DeleteRecentCampground(int iCampgroundID)
        {
            var recent = GetRecentCampgrounds().Find(f => (f.CampgroundID == iCampgroundID));
            if (recent != null)
            {
                Delete(recent);
            }
        }

        /// <summary>
        /// GetRecentCampgrounds sorts newest first, so Skip(25) selects the oldest rows beyond the
        /// first 25. For example, with 27 rows the two least recently viewed are deleted.
        /// </summary>
        public void TrimRecentCampgrounds()
        {
            var campgrounds = GetRecentCampgrounds();
            if (campgrounds != null && campgrounds.Count > 25)
            {
                foreach (var campground in campgrounds.Skip(25).ToList())
                {
                    Delete(campground);
                }
            }
        }
        #endregion Recents
        #region VkrAccounts
        /// <summary>
        /// The card numbers are compared after ToUpper, so "ab12" matches a stored "AB12".
        /// CardNumber and the argument must not be null.
        /// </summary>
        public bool VkrAccountExists(string sVkrNumber)
        {
            return GetVkrAccounts().Exists(f => (f.CardNumber.ToUpper() == sVkrNumber.ToUpper()));
        }

        /// <summary>
        /// An account is added only when no stored card number matches ignoring case. The caller's
        /// object is changed in place: its Password becomes the encrypted string and its *Data
        /// fields are filled from the object lists.
        /// </summary>
        public void AddVkrAccount(VkrAccount vkrAccount)
        {
            if (!GetVkrAccounts().Exists(f => (f.CardNumber.ToUpper() == vkrAccount.CardNumber.ToUpper())))
            {
                Renvedor.Core.Core.Models.Security.SimpleAES p = new Renvedor.Core.Core.Models.Security.SimpleAES();
                vkrAccount.Password = p.EncryptToString(vkrAccount.Password);

                if (vkrAccount.PrimaryInformation != null)
                {
                    vkrAccount.PrimaryInformationData = Helpers.SerializationHelper.SerializeObject<PrimaryInformation>(vkrAccount.PrimaryInformation);
                }

                // Empty reservation lists leave the matching *Data field as the caller set it,
                // instead of storing an empty list.
                if (vkrAccount.RecentReservations != null && vkrAccount.RecentReservations.Count > 0)
                {
                    vkrAccount.RecentReservationsData = Helpers.SerializationHelper.SerializeObject<List<ReservationDetail>>(vkrAccount.RecentReservations);
                }

                if (vkrAccount.UpcomingReservations != null && vkrAccount.UpcomingReservations.Count > 0)
                {
                    vkrAccount.UpcomingReservationsData = Helpers.SerializationHelper.SerializeObject<List<ReservationDetail>>(vkrAccount.UpcomingReservations);
                }

                Add<VkrAccount>(vkrAccount);
            }
        }

        /// <summary>
        /// Accounts are matched by their ID key. The delete goes through the generic Delete, which
        /// uses that key.
        /// </summary>
        public void DeleteVkrAccount(int iID)
        {
            var vkrAccount = GetVkrAccounts().Find(f => (f.ID == iID));
            if (vkrAccount != null)
            {
                Delete<VkrAccount>(vkrAccount);
            }
        }

        /// <summary>
        /// Nothing happens unless an account with the same ID is already stored. The incoming
        /// Password must be plaintext, as GetVkrAccounts returns it, because it is encrypted again
        /// here before saving.
        /// </summary>
        public void UpdateVkrAccount(VkrAccount vkrAccount)
        {
            if (GetVkrAccounts().Exists(f => (f.ID == vkrAccount.ID)))
            {
                Renvedor.Core.Core.Models.Security.SimpleAES p = new Renvedor.Core.Core.Models.Security.SimpleAES();
                vkrAccount.Password = p.EncryptToString(vkrAccount.Password);

                if (vkrAccount.PrimaryInformation != null)
                {
                    vkrAccount.PrimaryInformationData = Helpers.SerializationHelper.SerializeObject<PrimaryInformation>(vkrAccount.PrimaryInformation);
                }

                if ((vkrAccount.RecentReservations != null && vkrAccount.RecentReservations.Count > 0) || (vkrAccount.CancelledReservations != null && vkrAccount.CancelledReservations.Count() > 0))
                {
                    // Recent and cancelled reservations are stored together in one column, with
                    // either list treated as empty when null. For example, two recent and one
                    // cancelled reservation are saved as three entries, which GetVkrAccounts
                    // splits again by Status.
                    var allReservations = (vkrAccount.RecentReservations ?? Enumerable.Empty<ReservationDetail>()).Concat(vkrAccount.CancelledReservations ?? Enumerable.Empty<ReservationDetail>()).ToList();
                    vkrAccount.RecentReservationsData = Helpers.SerializationHelper.SerializeObject<List<ReservationDetail>>(allReservations);
                }

                if (vkrAccount.UpcomingReservations != null && vkrAccount.UpcomingReservations.Count > 0)
                {
                    vkrAccount.UpcomingReservationsData = Helpers.SerializationHelper.SerializeObject<List<ReservationDetail>>(vkrAccount.UpcomingReservations);
                }

                Update<VkrAccount>(vkrAccount);
            }
        }
        #endregion VkrAccounts
        #region Filters
        /// <summary>
        /// Each filter's Accomodations and Amenities lists are rebuilt from their serialized text
        /// columns. A null or empty column leaves the list as the model sets it.
        /// </summary>
        public List<CampgroundFilter> GetCampgroundFilters()
        {
            List<CampgroundFilter> filters = new List<CampgroundFilter>();
            using (var connection = new SQLiteConnection(_cpProfile.SqlLiteLocation))
            {
                filters = connection.Table<CampgroundFilter>().ToList();
            }

            foreach (var filter in filters)
            {
                if (!string.IsNullOrEmpty(filter.AccomodationsData))
                {
                    filter.Accomodations = Helpers.SerializationHelper.DeserializeObject<List<Accomodation>>(filter.AccomodationsData);
                }

                if (!string.IsNullOrEmpty(filter.AmenitiesData))
                {
                    filter.Amenities = Helpers.SerializationHelper.DeserializeObject<List<Amenity>>(filter.AmenitiesData);
                }
            }

            return filters;
        }

        /// <summary>
        /// Returns null when there are no filters or none has the given ID.
        /// </summary>
        public CampgroundFilter GetCampgroundFilter(int iFilterID)
        {
            List<CampgroundFilter> filters = GetCampgroundFilters();
            CampgroundFilter filter = null;
            if (filters != null && filters.Count > 0)
            {
                filter = filters.Find(f => (f.ID == iFilterID));
            }

            return filter;
        }

        public bool FilterExists(int iID)
        {
            return GetCampgroundFilters().Exists(f => (f.ID == iID));
        }

        /// <summary>
        /// The duplicate check uses the filter's ID. The returned value is fFilter.ID as it stands
        /// after the insert, or after no insert if the ID already exists.
        /// </summary>
        public int AddCampgroundFilter(CampgroundFilter fFilter)
        {
            if (!GetCampgroundFilters().Exists(f => (f.ID == fFilter.ID)))
            {
                if (fFilter.Accomodations != null && fFilter.Accomodations.Count > 0)
                {
                    fFilter.AccomodationsData = Renvedor.Mobile.Helpers.SerializationHelper.SerializeObject<List<Accomodation>>(fFilter.Accomodations);
                }

                if (fFilter.Amenities != null && fFilter.Amenities.Count > 0)
                {
                    fFilter.AmenitiesData = Renvedor.Mobile.Helpers.SerializationHelper.SerializeObject<List<Amenity>>(fFilter.Amenities);
                }

                Add<CampgroundFilter>(fFilter);
            }

            return fFilter.ID;
        }

        public void DeleteCampgroundFilter(int iID)
        {
            var filter = GetCampgroundFilters().Find(f => (f.ID == iID));
            if (filter != null)
            {
                Delete(filter);
            }
        }

        /// <summary>
        /// Unlike AddCampgroundFilter, empty or null lists set the *Data columns to null. This way,
        /// clearing every accomodation or amenity is actually saved.
        /// </summary>
        public void UpdateCampgroundFilter(CampgroundFilter fFilter)
        {
            if (GetCampgroundFilters().Exists(f => (f.ID == fFilter.ID)))
            {
                if (fFilter.Accomodations != null && fFilter.Accomodations.Count > 0)
                {
                    fFilter.AccomodationsData = Helpers.SerializationHelper.SerializeObject<List<Accomodation>>(fFilter.Accomodations);
                }
                else
                {
                    fFilter.AccomodationsData = null;
                }

                if (fFilter.Amenities != null && fFilter.Amenities.Count > 0)
                {
                    fFilter.AmenitiesData = Helpers.SerializationHelper.SerializeObject<List<Amenity>>(fFilter.Amenities);
                }
                else
                {
                    fFilter.AmenitiesData = null;
                }

                Update<CampgroundFilter>(fFilter);
            }
        }
        #endregion Filters
        #region Notifications
        /// <summary>
        /// Returns every row, including those marked Deleted, ordered by DateAdded newest first.
        /// </summary>
        public List<Notification> GetNotifications()
        {
            List<Notification> notifications = new List<Notification>();
            using (var connection = new SQLiteConnection(_cpProfile.SqlLiteLocation))
            {
                notifications = connection.Table<Notification>().ToList();
            }

            return notifications.OrderByDescending(n => n.DateAdded).ToList();
        }

        /// <summary>
        /// Leaves out rows whose Status is Deleted. The comparison is part of the table query, and
        /// the result is not sorted.
        /// </summary>
        public List<Notification> GetValidNotifications()
        {
            List<Notification> notifications = new List<Notification>();
            using (var connection = new SQLiteConnection(_cpProfile.SqlLiteLocation))
            {
                notifications = connection.Table<Notification>().Where(n => n.Status != Notification.StatusTypes.Deleted).ToList();
            }

            return notifications;
        }

        /// <summary>
        /// Searches the full list, so a notification marked Deleted can still be returned.
        /// </summary>
        public Notification GetNotification(int iFilterID)
        {
            List<Notification> notifications = GetNotifications();
            Notification notification = null;
            if (notifications != null && notifications.Count > 0)
            {
                notification = notifications.Find(f => (f.ID == iFilterID));
            }

            return notification;
        }

        /// <summary>
        /// The match on AlertID uses C# == and is case-sensitive. Rows marked Deleted still count.
        /// </summary>
        public bool NotificationExists(string sAlertID)
        {
            return GetNotifications().Exists(f => (f.AlertID == sAlertID));
        }

        public bool NotificationExists(int iID)
        {
            return GetNotifications().Exists(f => (f.ID == iID));
        }

        /// <summary>
        /// The notification is inserted only when no stored row has the same ID. The method returns
        /// nNotification.ID as it stands after that step.
        /// </summary>
        public int AddNotification(Notification nNotification)
        {
            if (!GetNotifications().Exists(f => (f.ID == nNotification.ID)))
            {
                Add<Notification>(nNotification);
            }

            return nNotification.ID;
        }

        /// <summary>
        /// Marks the notification as Deleted instead of removing the row, so it still shows up in
        /// GetNotifications and NotificationExists. PurgeNotification is the call that removes the
        /// row.
        /// </summary>
        public void DeleteNotification(int iID)
        {
            var notification = GetNotifications().Find(f => (f.ID == iID));
            if (notification != null)
            {
                notification.Status = Notification.StatusTypes.Deleted;
                Update<Notification>(notification);
            }
        }

        /// <summary>
        /// Removes the row permanently, whatever its Status is.
        /// </summary>
        public void PurgeNotification(int iID)
        {
            var notification = GetNotifications().Find(f => (f.ID == iID));
            if (notification != null)
            {
                Delete<Notification>(notification);
            }
        }

        /// <summary>
        /// Writes all of the notification's fields, but only when a row with its ID already exists.
        /// Otherwise nothing is inserted.
        /// </summary>
        public void UpdateNotification(Notification nNotification)
        {
            if (GetNotifications().Exists(f => (f.ID == nNotification.ID)))
            {
                Update<Notification>(nNotification);
            }
        }
        #endregion Notifications
    }
}
