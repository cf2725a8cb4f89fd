/*
 * Code-behind for an assistant page that loads its compiled XAML layout and passes safe-area and
 * display services to AssistantPageBase.
 */
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Dorrivan.Libs.App.UserInterface;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantSaveDevice
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssistantSaveDevicePage : AssistantPageBase
    {
        /// <summary>
        /// Both services go straight to the base constructor; this class keeps no references.
        /// </summary>
        public AssistantSaveDevicePage(ISafeAreaInsetsService safeAreaInsetsService, IDisplayService displayService) : base(safeAreaInsetsService, displayService)
        {
            // Builds the XAML-defined elements.
            InitializeComponent();
        }
    }
}
