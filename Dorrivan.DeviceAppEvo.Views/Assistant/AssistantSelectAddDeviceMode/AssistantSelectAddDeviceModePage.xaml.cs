/*
 * Declares a compiled-XAML assistant page that passes its safe-area and display services on to the
 * shared assistant page base.
 */
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantSelectAddDeviceMode
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssistantSelectAddDeviceModePage : AssistantPageBase
    {
        /// <summary>
        /// Both services go to the base constructor only; this class keeps neither.
        /// </summary>
        public AssistantSelectAddDeviceModePage(ISafeAreaInsetsService safeAreaInsetsService, IDisplayService displayService) : base(safeAreaInsetsService, displayService)
        {
            // Builds the page's elements from its compiled XAML.
            InitializeComponent();
        }
    }
}
