/*
 * Code-behind for a compiled XAML assistant page whose only logic is handing the safe-area and
 * display services to AssistantPageBase, then loading its layout.
 */
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantRestore
{
    [XamlCompilation ( XamlCompilationOptions.Compile )]
    public partial class AssistantRequestRestorePage : AssistantPageBase
    {
        public AssistantRequestRestorePage ( ISafeAreaInsetsService safeAreaInsetsService, IDisplayService displayService ) : base ( safeAreaInsetsService, displayService )
        {
            // Creates the XAML-declared elements once the base constructor has finished with the
            // services.
            InitializeComponent ( );
        }
    }
}
