namespace Dorrivan.DeviceAppEvo.Database.Contracts
{
    using Libs.App.Database.Contracts;

    /// <summary>
    /// Loads and saves the app's settings; the base interface brings the GetValue/SetValue
    /// extensions.
    /// </summary>
    public interface ISettingsRepository : ISettingsRepositoryBase
    {
        new Core.Settings LoadSettings();

        void SaveSettings(Core.Settings value);
    }
}
