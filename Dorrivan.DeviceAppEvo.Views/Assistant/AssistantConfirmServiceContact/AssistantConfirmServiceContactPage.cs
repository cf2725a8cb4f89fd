/*
 * Code-behind for a compiled XAML page, whose constructor passes safe-area and display services to
 * its base class and then builds the page's XAML content.
 */
using Dorrivan.Libs.App.Contacts.Contracts;
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Dorrivan.Libs.App.UserInterface.Contracts;
using Prism.Unity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantConfirmServiceContact
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssistantConfirmServiceContactPage
    {
        /// <summary>
        /// The page keeps no reference to either service; both go straight to the base constructor.
        /// </summary>
        public AssistantConfirmServiceContactPage(ISafeAreaInsetsService safeAreaInsetsService, IDisplayService displayService)
            : base(safeAreaInsetsService, displayService)
        {
            // Runs after the base constructor, so base setup happens before the XAML controls are
            // created.
            this.InitializeComponent();
        }
    }
}
