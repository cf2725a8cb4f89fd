/*
 * Prism module that maps each of the three QR text parser contracts to its implementation so the
 * container can supply them; it does no work once initialized.
 */
using Dorrivan.DeviceAppEvo.QrScan.Contracts;
using Prism.Ioc;
using Prism.Modularity;

namespace Dorrivan.DeviceAppEvo.QrScan
{
    public class QrScanModule : IModule
    {
        #region Methods

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Register makes these transient, so every resolve gets a new parser.
            containerRegistry.Register<IScannedDeviceInformationParser, ScannedDeviceInformationParser>();
            containerRegistry.Register<IScannedMelaviewInformationParser, ScannedMelaviewInformationParser>();
            containerRegistry.Register<IScannedErrorCodeParser, ScannedErrorCodeParser>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        #endregion
    }
}
