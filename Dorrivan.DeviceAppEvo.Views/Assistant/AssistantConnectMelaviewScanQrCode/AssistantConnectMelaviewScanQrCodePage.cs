using Dorrivan.DeviceAppEvo.Views.Assistant.AssistantScanQrCode;
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;

namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantConnectMelaviewScanQrCode
{
    /// <summary>
    /// The assistant's scanner page, scanning the MELAview's QR code; its view model is found by
    /// this type's name.
    /// </summary>
    public class AssistantConnectMelaviewScanQrCodePage : AssistantScanQrCodePage
    {
        public AssistantConnectMelaviewScanQrCodePage(ISafeAreaInsetsService safeAreaInsetsService, IDisplayService displayService)
            : base(safeAreaInsetsService, displayService)
        {
        }
    }
}
