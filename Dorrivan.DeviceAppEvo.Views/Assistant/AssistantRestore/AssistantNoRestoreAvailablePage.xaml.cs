/*
 * Code-behind for a compiled XAML assistant page that adds no behavior of its own; it passes both
 * injected services to AssistantPageBase and builds its layout.
 */
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantRestore
{
    [XamlCompilation ( XamlCompilationOptions.Compile )]
    public partial class AssistantNoRestoreAvailablePage : AssistantPageBase
    {
        public AssistantNoRestoreAvailablePage ( ISafeAreaInsetsService safeAreaInsetsService, IDisplayService displayService ) : base ( safeAreaInsetsService, displayService )
        {
            // Builds the elements declared in the XAML, after the base constructor has run.
            InitializeComponent ( );
        }
    }
}
