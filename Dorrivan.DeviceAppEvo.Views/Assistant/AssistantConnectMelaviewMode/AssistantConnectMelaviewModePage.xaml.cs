/*
 * Code-behind for an assistant page built from compiled XAML, which hands the safe-area and
 * display services to its assistant base page.
 */
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantConnectMelaviewMode
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssistantConnectMelaviewModePage : AssistantPageBase
    {
        /// <summary>
        /// Both services go straight to the base constructor.
        /// </summary>
        public AssistantConnectMelaviewModePage(ISafeAreaInsetsService safeAreaInsetsService, IDisplayService displayService) : base(safeAreaInsetsService, displayService)
        {
            // The XAML-defined controls exist only after this call.
            InitializeComponent();
        }
    }
}
