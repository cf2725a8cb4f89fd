namespace Dorrivan.DeviceAppEvo.Settings.Contracts
{
    /// <summary>
    /// Changes on settings that return a modified copy.
    /// </summary>
    public interface ISettingsOperations
    {
        Core.Settings ResetServiceContact(Core.Settings settings);
    }
}
