using Renvedor.MobileApplicationV3.Models.Rest;
using Polly;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Renvedor.MobileApplicationV3.Models
{
    #region BaseDatabase Class
    
    // ================================================================================

    public class BaseDatabase
    {

        #region Attributes & Properties

        private ContentProfile _contentProfile;

        /// <summary>
        /// Shared cache plus read-write access, and Create makes the database file if it does not
        /// exist yet.
        /// </summary>
        private static SQLiteOpenFlags _Flags = SQLiteOpenFlags.SharedCache | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create;

        /// <summary>
        /// The factory reads _databasePath only on the first access to Value. Whatever path is set
        /// at that moment is fixed for the life of the process, and later constructor calls cannot
        /// redirect it.
        /// </summary>
        private static readonly Lazy<SQLiteAsyncConnection> _DatabaseConnectionHolder = new Lazy<SQLiteAsyncConnection>(() =>
        {
            return new SQLiteAsyncConnection(_databasePath, _Flags, true);
        });

        private static SQLiteAsyncConnection _DatabaseConnection
        {
            get
            {
                return _DatabaseConnectionHolder.Value;
            }
        }

        private static string _databasePath = "";

        #endregion

        #region Constructors

        /// <summary>
        /// The path is written to a static field, so every instance shares it and the most recent
        /// constructor call wins until the connection is first created.
        /// </summary>
        public BaseDatabase(ContentProfile contentProfile)
        {
            _contentProfile = contentProfile;

            _databasePath = contentProfile.SqlLiteLocation;
        }

        #endregion

        #region Configure Database Methods

        /// <summary>
        /// Ensures the table for T exists before handing out the shared connection, so callers can
        /// query T straight away.
        /// </summary>
        protected static async Task<SQLiteAsyncConnection> GetDatabaseConnectionAsync<T>()
        {
            SQLiteAsyncConnection database = _DatabaseConnection;

            // A type appears in TableMappings once sqlite-net has mapped it on this connection. An
            // unmapped type gets write-ahead logging switched on and its table created, and later
            // calls skip both steps.
            if (database.TableMappings.Any(x => x.MappedType == typeof(T)) == false)
            {
                await database.EnableWriteAheadLoggingAsync().ConfigureAwait(false);
                await database.CreateTablesAsync(CreateFlags.None, typeof(T)).ConfigureAwait(false);
            }

            return database;
        }

        protected static async Task<SQLiteAsyncConnection> GetDatabaseConnectionAsync()
        {
            SQLiteAsyncConnection database = _DatabaseConnection;

            return database;
        }

        #endregion

        #region Polling Policy

        /// <summary>
        /// Retries only on SQLiteException; any other exception, or the last SQLiteException after
        /// all retries, reaches the caller.
        /// </summary>
        protected static Task<T> AttemptAndRetry<T>(Func<Task<T>> action, int numRetries = 10)
        {
            return Policy.Handle<SQLiteException>().WaitAndRetryAsync(numRetries, retryAttempt =>
            {
                // The wait doubles with each attempt: attempt 1 waits 2 ms, attempt 5 waits 32 ms,
                // and attempt 10 waits 1024 ms.
                return System.TimeSpan.FromMilliseconds(System.Math.Pow(2, retryAttempt));

            }, (ex, time) =>
            {
                System.Console.WriteLine("Exception: " + ex.Message);

                // Seconds is only the whole-seconds part of the wait, so it prints 0 for every
                // wait under one second and 1 for the 1024 ms wait.
                System.Console.WriteLine(string.Format("Retrying in {0} seconds", time.Seconds));
            })
            .ExecuteAsync(action);
        }

        #endregion

        #region Common Database Actions

        /// <summary>
        /// Wraps the name in double quotes and doubles any embedded quote, so my"tbl becomes
        /// "my""tbl". A null name becomes "".
        /// </summary>
        private static string QuoteIdentifier(string identifier)
        {
            return "\"" + (identifier ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }

        public async Task InitializeTableAsync<T>() where T : new()
        {
            await GetDatabaseConnectionAsync<T>().ConfigureAwait(false);
        }

        public async Task<int> AlterTable(string tableName, string columnName)
        {
            SQLiteAsyncConnection databaseConnection = await GetDatabaseConnectionAsync().ConfigureAwait(false);

            // Adds the column with text affinity and returns the result of ExecuteAsync for the
            // statement.
            return await AttemptAndRetry<int>(() => databaseConnection.ExecuteAsync(string.Format("ALTER TABLE {0} ADD COLUMN {1} text;", QuoteIdentifier(tableName), QuoteIdentifier(columnName))), 10).ConfigureAwait(false);

        }

        public async Task<bool> ColumnExistsInTableAsync(string tableName, string columnName)
        {
            SQLiteAsyncConnection databaseConnection = await GetDatabaseConnectionAsync().ConfigureAwait(false);

            List<TableInfoRecord> tableInfo = await AttemptAndRetry<List<TableInfoRecord>>(() => databaseConnection.QueryAsync<TableInfoRecord>(string.Format("PRAGMA table_info({0})", QuoteIdentifier(tableName))), 10).ConfigureAwait(false);

            // Matches on the exact, case-sensitive column name from the table_info rows.
            return tableInfo.Exists(x => x.name == columnName);
        }

        public async Task<bool> TableExistsAsync(string tableName)
        {
            SQLiteAsyncConnection databaseConnection = await GetDatabaseConnectionAsync().ConfigureAwait(false);
            List<TableInfoRecord> tableInfo = await AttemptAndRetry<List<TableInfoRecord>>(() => databaseConnection.QueryAsync<TableInfoRecord>(string.Format("PRAGMA table_info({0})", QuoteIdentifier(tableName))), 10).ConfigureAwait(false);

            return tableInfo != null && tableInfo.Count > 0;
        }

        public async Task<string> GetDatabasePathAsync()
        {
            string path = "";

            SQLiteAsyncConnection databaseConnection = await GetDatabaseConnectionAsync().ConfigureAwait(false);

            List<DatabaseList> databaseList = await AttemptAndRetry<List<DatabaseList>>(() => databaseConnection.QueryAsync<DatabaseList>("PRAGMA database_list"), 10).ConfigureAwait(false);
            if (databaseList != null && databaseList.Count > 0)
            {
                // The first row of database_list is taken as the database file; with no rows the
                // method returns "".
                path = databaseList[0].file;
            }

            return path;
        }

        #endregion

    }

    // ================================================================================

    #endregion
    
}
