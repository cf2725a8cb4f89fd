/*
 * Code-behind for an assistant page whose layout is compiled from XAML; it hands two services to
 * the base page, then builds its controls.
 */
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantRestore
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssistantRestorePage : AssistantPageBase
    {
        public AssistantRestorePage(
            ISafeAreaInsetsService safeAreaInsetsService,
            IDisplayService displayService) : base(safeAreaInsetsService, displayService)
        {
            // Builds the XAML-defined controls; this runs after the base constructor has received
            // both services.
            InitializeComponent();
        }
    }
}
