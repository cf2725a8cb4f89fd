// Stand-in for Microsoft.Azure.Mobile.Client.SQLiteStore (Microsoft.WindowsAzure.MobileServices.SQLiteStore): the local store in an SQLite file, on sqlite-net.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices.Sync;
using SQLite;

namespace Microsoft.WindowsAzure.MobileServices.SQLiteStore
{
    /// <summary>
    /// Keeps typed rows in one SQLite file through sqlite-net: InitializeAsync opens the connection
    /// once and creates each table registered by DefineTable, with Id as primary key, and ReadAsync
    /// and UpsertAsync work only after that.
    /// </summary>
    public class MobileServiceSQLiteStore : IMobileServiceLocalStore
    {
        private readonly string _fileName;
        private readonly List<Type> _tables = new List<Type>();
        private SQLiteConnection _connection;

        public MobileServiceSQLiteStore(string fileName)
        {
            _fileName = fileName;
        }

        public void DefineTable<T>()
        {
            if (_connection != null) throw new InvalidOperationException("Tables must be defined before the store is initialized.");
            _tables.Add(typeof(T));
        }

        /// <summary>Opens the file and creates the defined tables, each with its Id as primary key; later calls find it open.</summary>
        public Task InitializeAsync()
        {
            lock (_tables)
            {
                if (_connection == null)
                {
                    var connection = new SQLiteConnection(_fileName,
                        SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex);
                    foreach (var table in _tables) connection.CreateTable(table, CreateFlags.ImplicitPK);
                    _connection = connection;
                }
            }

            return Task.CompletedTask;
        }

        public Task<IEnumerable<T>> ReadAsync<T>()
        {
            var mapping = _connection.GetMapping(typeof(T), CreateFlags.ImplicitPK);
            return Task.FromResult(_connection.Query(mapping, $"SELECT * FROM \"{mapping.TableName}\"").Cast<T>());
        }

        public Task UpsertAsync<T>(IEnumerable<T> items)
        {
            _connection.RunInTransaction(() =>
            {
                foreach (var item in items) _connection.InsertOrReplace(item, typeof(T));
            });
            return Task.CompletedTask;
        }
    }
}
