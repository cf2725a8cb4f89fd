/*
 * Builds the table-creating initializers for the two SQLite databases: the settings database gets
 * the settings and contact tables, and the data database gets the device and seal check tables.
 */
namespace Dorrivan.DeviceAppEvo.Database
{
    using Devices;
    using SealChecks;
    using Settings;

    /// <inheritdoc />
    public class DatabaseInitializerFactory : IDatabaseInitializerFactory
    {
        /// <inheritdoc />
        public IDatabaseInitializer CreateSettingsDatabaseInitializer()
        {
            // Each call returns a new initializer, which runs CreateTable for these types when the
            // database's first connection opens.
            var settingsInitializer = new DatabaseInitializer(
                new[]
                {
                    typeof(SettingsDataObject),
                    typeof(ContactDataObject)
                });

            return settingsInitializer;
        }

        /// <inheritdoc />
        public IDatabaseInitializer CreateDataDatabaseInitializer()
        {
            var dataInitializer = new DatabaseInitializer(
                new[]
                {
                    typeof(DeviceDataObject),
                    typeof(SealCheckDataObject)
                });

            return dataInitializer;
        }
    }
}
