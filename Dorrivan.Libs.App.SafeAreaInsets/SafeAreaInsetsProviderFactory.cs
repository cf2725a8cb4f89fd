/*
 * Loads the SafeAreaInsets.xml resource at construction, parses it and keeps the record whose
 * phone type equals the device model. Every provider it creates shares that record and the display
 * service.
 */
using System.Linq;
using Dorrivan.Libs.App.FileIO.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;

namespace Dorrivan.Libs.App.SafeAreaInsets
{
    internal class SafeAreaInsetsProviderFactory : ISafeAreaInsetsProviderFactory
    {
        private readonly IDisplayService _displayService;
        private readonly IDeviceInfo _deviceInfo;
        private Contracts.SafeAreaInsets _safeAreaInsetsForDevice;

        public SafeAreaInsetsProviderFactory(ISafeAreaInsetsParser parser, IResourceXDocumentFactory resourceDocumentFactory, IDisplayService displayService,
            IDeviceInfo deviceInfo)
        {
            _displayService = displayService;
            _deviceInfo = deviceInfo;

            var safeAreaInsetsForAllDevices = parser.ParseSafeAreaInsets(
                resourceDocumentFactory.CreateDocument(GetType().Assembly,
                    "Dorrivan.Libs.App.SafeAreaInsets.Resources",
                    "SafeAreaInsets.xml").GetXDocument());
            // The match is an exact, case-sensitive string comparison. With duplicates the first
            // parsed record wins, and an unknown model falls back to SafeAreaInsets.Empty instead
            // of throwing.
            _safeAreaInsetsForDevice = safeAreaInsetsForAllDevices
                .Where(safeAreaInsets => safeAreaInsets.PhoneType == _deviceInfo.Model)
                .DefaultIfEmpty(Contracts.SafeAreaInsets.Empty)
                .First();
        }

        public SafeAreaInsetsProvider CreateSafeAreaInsetsProvider()
        {
            return new SafeAreaInsetsProvider(_safeAreaInsetsForDevice, _displayService);
        }
    }
}
