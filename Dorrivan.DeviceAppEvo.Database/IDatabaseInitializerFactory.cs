namespace Dorrivan.DeviceAppEvo.Database
{
    /// <summary>
    /// Creates the initializers that make the tables of the two database files.
    /// </summary>
    public interface IDatabaseInitializerFactory
    {
        /// <summary>
        /// Tables of the settings file: settings and the service contact.
        /// </summary>
        IDatabaseInitializer CreateSettingsDatabaseInitializer();

        /// <summary>
        /// Tables of the data file: devices and seal checks.
        /// </summary>
        IDatabaseInitializer CreateDataDatabaseInitializer();
    }
}
