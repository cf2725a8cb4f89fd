/*
 * Loads and saves the Melaview IP address as a string setting under the key "MelaviewIpAddress"
 * through the settings repository.
 */
namespace Dorrivan.DeviceAppEvo.Database.Settings
{
    using System.Net;
    using Contracts;
    using Libs.App.Extensions;

    public class MelaviewIpAddressProvider : IMelaviewIpAddressProvider
    {
        private readonly ISettingsRepository _settingsRepository;

        public MelaviewIpAddressProvider(ISettingsRepository settingsRepository)
        {
            _settingsRepository = settingsRepository;
        }

        public IPAddress LoadMelaviewIpAddress()
        {
            // not storing the IPAddress itself, as this is not possible in SQLite
            var melaviewIpAddressAsString = _settingsRepository.GetValue<string>("MelaviewIpAddress");
            if (!string.IsNullOrWhiteSpace(melaviewIpAddressAsString))
            {
                // A stored value that is not a valid address makes Parse throw FormatException; an
                // empty or missing value yields null instead.
                return IPAddress.Parse(melaviewIpAddressAsString);
            }

            return null;
        }

        public void SaveMelaviewIpAddress(IPAddress ipAddress)
        {
            // The address must not be null, since ToString is called on it.
            _settingsRepository.SetValue("MelaviewIpAddress", ipAddress.ToString());
        }
    }
}
