/*
 * Code-behind for an assistant page whose layout is defined in compiled XAML. The constructor
 * passes both injected services to AssistantPageBase, then builds the XAML content.
 */
namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantAddDeviceManually
{
    using Dorrivan.DeviceAppEvo.Views.MarkupExtensions;
    using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
    using Dorrivan.Libs.App.SystemServices.Contracts;
    using Dorrivan.Libs.App.UserInterface.Contracts;
    using Dorrivan.DeviceAppEvo.Extensions;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Prism.Mvvm;

    [XamlCompilation( XamlCompilationOptions.Compile )]
    public partial class AssistantAddDeviceManuallyPage : AssistantPageBase
    {
        public AssistantAddDeviceManuallyPage(ISafeAreaInsetsService safeAreaInsetsService, IDisplayService displayService) :
            base(safeAreaInsetsService, displayService)
        {            
            // Creates the elements declared in the page's XAML. The base constructor has already
            // run when this executes.
            this.InitializeComponent();
        }
    }
}
