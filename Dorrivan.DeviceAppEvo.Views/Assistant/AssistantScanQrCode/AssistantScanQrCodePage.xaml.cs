/*
 * Code-behind for the QR scanning page: it builds the compiled XAML layout and disposes the
 * scanner view once the page leaves the screen.
 */
using Xamarin.Forms.Xaml;

using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;

namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantScanQrCode
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssistantScanQrCodePage : AssistantPageBase
    {
		public AssistantScanQrCodePage(ISafeAreaInsetsService safeAreaInsetsService, IDisplayService displayService) : base(safeAreaInsetsService, displayService)
		{
            InitializeComponent();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // This runs after the base disappearing logic, so the scanner view is released on
            // every disappearance.
            ScannerView.Dispose();
        }
    }
}
