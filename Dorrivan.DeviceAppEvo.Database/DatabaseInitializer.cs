namespace Dorrivan.DeviceAppEvo.Database
{
    using System;
    using SQLite;

    /// <summary>
    /// Creates the tables for one database file from a fixed list of data object types.
    /// </summary>
    internal class DatabaseInitializer : IDatabaseInitializer
    {
        private readonly Type[] _tablesToCreate;

        public DatabaseInitializer(Type[] tablesToCreate)
        {
            _tablesToCreate = tablesToCreate;
        }

        /// <summary>
        /// Creates tables in a database according to the types defined to be part of the database.
        /// </summary>
        /// <param name="connection">A connection to the database that should be initialized with tables.</param>
        public void Initialize(SQLiteConnection connection)
        {
            foreach (var type in _tablesToCreate)
            {
                // SQLite-net creates a missing table and adds missing columns, so running this on
                // an existing file is harmless.
                connection.CreateTable(type);
            }
        }
    }
}
