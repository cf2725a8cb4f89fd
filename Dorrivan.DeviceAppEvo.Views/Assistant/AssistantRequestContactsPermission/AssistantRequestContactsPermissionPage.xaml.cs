using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantRequestContactsPermission
{
    /// <summary>
    /// Assistant page for the request of the contacts permission.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssistantRequestContactsPermissionPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AssistantRequestContactsPermissionPage" /> class.
        /// </summary>
        /// <param name="safeAreaInsetsService">The safe area service instance that should be used.</param>
        /// <param name="displayService">The display service instance that should be used.</param>
        public AssistantRequestContactsPermissionPage(ISafeAreaInsetsService safeAreaInsetsService, IDisplayService displayService)
            : base(safeAreaInsetsService, displayService)
        {
            // The base type comes from the XAML root, AssistantPageBase. This call builds the
            // declared content and sets AutowireViewModel, so GrantPermissionCommand and ErrorText
            // bind only after it runs.
            this.InitializeComponent();
        }
    }
}
