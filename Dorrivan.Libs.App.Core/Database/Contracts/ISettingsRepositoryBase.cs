namespace Dorrivan.Libs.App.Database.Contracts
{
    using Dorrivan.Libs.App.Core;

    /// <summary>
    /// Loads and saves the whole settings object at once.
    /// </summary>
    public interface ISettingsRepositoryBase
    {
        SettingsBase LoadSettings();

        void SaveSettings(SettingsBase settings);
    }
}
