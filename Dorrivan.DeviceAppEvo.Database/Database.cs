namespace Dorrivan.DeviceAppEvo.Database
{
    using System;
    using System.Threading.Tasks;
    using Dorrivan.Libs.App.FileIO.Contracts;
    using SQLite;

    /// <summary>
    /// This class represents a SQLite database.
    /// </summary>
    public class Database : IDatabase
    {
        /// <summary>
        /// Path of the SQLite file; it is both the existence check target and the connection
        /// string.
        /// </summary>
        private readonly string _fileName;

        private readonly IDatabaseInitializer _initializer;
        private readonly IFileManager _fileManager;
        /// <summary>
        /// Guards creation and disposal of the single cached connection so concurrent callers never
        /// open two connections.
        /// </summary>
        private readonly object _connectionLock = new object();

        private SQLiteConnection _cachedConnection;

        public Database(string fileName, IDatabaseInitializer initializer, IFileManager fileManager)
        {
            _fileName = fileName;
            _initializer = initializer;
            _fileManager = fileManager;
        }

        /// <summary>
        /// Returns whether the current database file exists.
        /// </summary>
        public async Task<bool> ExistsAsync()
        {
            try
            {
                return await _fileManager.ExistsAsync(_fileName);
            }
            catch (AggregateException)
            {
                // Failures surfacing as AggregateException are reported as a missing file rather
                // than thrown.
                return false;
            }
        }

        /// <summary>
        /// Returns the cached <see cref="SQLiteConnection"/> for the current database file, creating it on first use. Tables will be created if necessary.
        /// </summary>
        /// <returns>A usable database connection.</returns>
        public SQLiteConnection GetConnection()
        {
            lock (_connectionLock)
            {
                // Tables are only created on the first call; later calls reuse the same connection
                // without re-running the initializer.
                if (_cachedConnection != null)
                {
                    return _cachedConnection;
                }

                // FullMutex lets the one shared connection be used from several threads. Ticks
                // storage keeps DateTime values exact to 100 ns.
                var connection = new SQLiteConnection(_fileName, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, storeDateTimeAsTicks: true);
                _initializer.Initialize(connection);

                // Cached only after initialization succeeds, so a failed table creation is retried
                // on the next call.
                _cachedConnection = connection;

                return connection;
            }
        }

        public void CloseConnection()
        {
            lock (_connectionLock)
            {
                if (_cachedConnection == null)
                {
                    return;
                }

                // After disposal the next GetConnection opens a fresh connection and runs the
                // initializer again.
                _cachedConnection.Dispose();
                _cachedConnection = null;
            }
        }
    }
}
