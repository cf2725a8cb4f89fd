namespace Dorrivan.DeviceAppEvo.Database
{
    using SQLite;

    /// <summary>
    /// Provides functionality for initializing a SQLite database.
    /// </summary>
    public interface IDatabaseInitializer
    {
        /// <summary>
        /// Must tolerate running on a database whose tables already exist, since it runs on every
        /// new connection.
        /// </summary>
        void Initialize(SQLiteConnection connection);
    }
}
