/*
 * Code-behind for a compiled-XAML assistant page that hands both services to its base page, then
 * builds its markup.
 */
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantRestore
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssistantSelectRestoreSourcePage : AssistantPageBase
    {
        public AssistantSelectRestoreSourcePage(ISafeAreaInsetsService safeAreaInsetsService, IDisplayService displayService) : base(safeAreaInsetsService, displayService)
        {
            // Builds the controls declared in the page's XAML, after the base constructor has run.
            InitializeComponent();
        }
    }
}
