namespace Dorrivan.DeviceAppEvo.Database
{
    using System.Threading.Tasks;
    using SQLite;

    /// <summary>
    /// Provides database connections.
    /// </summary>
    public interface IDatabase
    {
        /// <summary>
        /// Returns a <see cref="SQLiteConnection"/> for the current database file. Tables in the database file will be created if necessary.
        /// </summary>
        /// <returns>A usable database connection.</returns>
        SQLiteConnection GetConnection();

        /// <summary>
        /// Returns <c>true</c> if the current database file exists, <c>false</c> otherwise.
        /// </summary>
        Task<bool> ExistsAsync();

        /// <summary>
        /// Disposes the shared connection; the next GetConnection opens and initializes a new one.
        /// </summary>
        void CloseConnection();
    }
}
