/*
 * Code-behind for a compiled XAML assistant page that hands its two services to AssistantPageBase
 * and then builds its controls from the markup.
 */
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantSelectServiceContact
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class AssistantSelectServiceContactPage : AssistantPageBase
    {
        public AssistantSelectServiceContactPage(ISafeAreaInsetsService safeAreaInsetsService, IDisplayService displayService) : base(safeAreaInsetsService, displayService)
        {
            try
            {
                InitializeComponent();
            }
            catch (System.Exception)
            {
                // Rethrowing with a bare throw keeps the original stack trace, so a markup load
                // failure reaches the caller unchanged.
                throw;
            }
        }
    }
}
