/*
 * Persists application settings in the settings database as an append-only history: every save
 * inserts a new settings row plus a new contact row for the service contact. Loading reads the row
 * with the highest Id. The same class serves both the app-specific and the base repository
 * interface, so both save paths share one routine. When converting the stored row yields null,
 * loading falls back to the default settings provider.
 */
namespace Dorrivan.DeviceAppEvo.Database.Settings
{
    using System.Linq;
    using Contracts;
    using Core;
    using Contact = Libs.App.Core.Contact;
    using SettingsBase = Libs.App.Core.SettingsBase;
    using Dorrivan.Libs.App.Database.Contracts;
    using Dorrivan.Libs.App.Extensions;
    using SQLite;
    using Dorrivan.DeviceAppEvo.Settings.Contracts;
    using Unity;

    /// <inheritdoc />
    public class SettingsRepository : ISettingsRepository, ISettingsRepositoryBase
    {
        private readonly IDatabase _database;

        private readonly IDefaultSettingsProvider _defaultSettingsProvider;

        public SettingsRepository([Dependency("SettingsDatabase")] IDatabase database, IDefaultSettingsProvider defaultSettingsProvider)
        {
            _database = database;
            _defaultSettingsProvider = defaultSettingsProvider;
        }

        /// <inheritdoc />
        public Settings LoadSettings()
        {
            var settingsFromDb = GetSettingsFromConnection(GetConnection());
            var defaultSettings = _defaultSettingsProvider.GetSettings();

            return GetEffectiveSettings(settingsFromDb, defaultSettings);
        }

        /// <inheritdoc />
        public void SaveSettings(Settings value)
        {
            var connection = GetConnection();
            SaveSettingsToConnection(value, connection);
        }

        SettingsBase ISettingsRepositoryBase.LoadSettings()
        {
            return LoadSettings();
        }

        public void SaveSettings(SettingsBase value)
        {
            var connection = GetConnection();
            SaveSettingsToConnection(value, connection);
        }

        private static Settings GetSettingsFromConnection(SQLiteConnection connection)
        {
            var settingsDataObject = connection.Table<SettingsDataObject>()
                .OrderByDescending(s => s.Id)
                .FirstOrDefault();
            
            var result = settingsDataObject.CopyTo<Settings>();

            // All contacts are loaded only when a contact is linked; First throws
            // InvalidOperationException if no contact has that Id.
            if (settingsDataObject?.ContactId != null)
            {
                var allContacts = connection.Table<ContactDataObject>().ToArray();
                var serviceContactDataObject = allContacts
                    .First(c => c.Id == settingsDataObject.ContactId.Value);

                result.ServiceContact = (Contact) serviceContactDataObject;
            }

            return result;
        }

        private static void SaveSettingsToConnection(SettingsBase value, SQLiteConnection connection)
        {
            var settingsDataObject = SettingsDataObject.FromSettings(value);

            var serviceContact = (ContactDataObject)value.ServiceContact;
            // Insert fills in the new auto-increment Id on the contact object, which the next line
            // links into the settings row. When a contact is present, it must be inserted before
            // the settings row so that this Id exists.
            connection.Insert(serviceContact);

            settingsDataObject.ContactId = serviceContact?.Id;

            // The settings row is inserted, never updated, so older rows remain but are ignored on
            // load.
            connection.Insert(settingsDataObject);
        }

        private SQLiteConnection GetConnection()
        {
            return _database.GetConnection();
        }

        /// <summary>
        /// Only a null result selects the defaults; fields missing from a stored row are not merged
        /// in from them.
        /// </summary>
        private Settings GetEffectiveSettings(Settings settingsFromDatabase, Settings defaultSettings)
        {
            return settingsFromDatabase ?? defaultSettings;
        }
    }
}
