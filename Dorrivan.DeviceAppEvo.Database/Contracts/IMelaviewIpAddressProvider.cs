namespace Dorrivan.DeviceAppEvo.Database.Contracts
{
    using System.Net;

    /// <summary>
    /// Keeps the address of the MELAview gateway in the settings.
    /// </summary>
    public interface IMelaviewIpAddressProvider
    {
        /// <summary>
        /// Returns null while no address is stored.
        /// </summary>
        IPAddress LoadMelaviewIpAddress();

        void SaveMelaviewIpAddress(IPAddress ipAddress);
    }
}
