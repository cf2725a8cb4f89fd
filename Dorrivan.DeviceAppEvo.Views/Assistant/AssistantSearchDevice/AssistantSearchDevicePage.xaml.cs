/*
 * Code-behind that hands safe-area and display services to the assistant base page, then loads the
 * page's compiled XAML.
 */
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantSearchDevice
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssistantSearchDevicePage : AssistantPageBase
    {
        public AssistantSearchDevicePage(ISafeAreaInsetsService safeAreaInsetsService, IDisplayService displayService) : base(safeAreaInsetsService, displayService)
        {
            // Runs after the base constructor has received both services.
            InitializeComponent();
        }
    }
}
