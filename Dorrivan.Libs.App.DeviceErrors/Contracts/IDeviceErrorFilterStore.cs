namespace Dorrivan.Libs.App.DeviceErrors.Contracts
{
    /// <summary>
    /// The troubleshooting list's current filter choices.
    /// </summary>
    public interface IDeviceErrorFilterStore
    {
        string ErrorCode { get; set; }

        string DeviceType { get; set; }
    }
}
