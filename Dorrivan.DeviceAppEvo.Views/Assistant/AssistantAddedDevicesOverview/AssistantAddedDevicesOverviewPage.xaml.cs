/*
 * Code-behind for another assistant page with a compiled XAML layout. Its constructor forwards the
 * safe area insets service and the display service to AssistantPageBase, then loads the
 * XAML-defined content.
 */
namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantAddedDevicesOverview
{
    using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
    using Dorrivan.Libs.App.SystemServices.Contracts;
    using Dorrivan.Libs.App.UserInterface.Contracts;
    using Dorrivan.DeviceAppEvo.Extensions;
    using Dorrivan.DeviceAppEvo.Views;
    using Dorrivan.DeviceAppEvo.Views.DeviceAdd.DetectedDevices;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Prism.Mvvm;

    [XamlCompilation( XamlCompilationOptions.Compile )]
    public partial class AssistantAddedDevicesOverviewPage : AssistantPageBase
    {
        public AssistantAddedDevicesOverviewPage(ISafeAreaInsetsService safeAreaInsetsService, IDisplayService displayService) :
            base(safeAreaInsetsService, displayService)
        {          
            // Without this call the page would have none of its XAML-declared content, and its
            // named element fields would stay unset.
            this.InitializeComponent();
        }
    }
}
