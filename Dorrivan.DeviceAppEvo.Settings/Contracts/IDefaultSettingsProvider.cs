namespace Dorrivan.DeviceAppEvo.Settings.Contracts
{
    /// <summary>
    /// Gives the settings used while none are stored.
    /// </summary>
    public interface IDefaultSettingsProvider
    {
        Core.Settings GetSettings();
    }
}
