using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantRequestCameraPermission
{
    /// <summary>
    /// Assistant page for the request of the camera permission.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssistantRequestCameraPermissionPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AssistantRequestCameraPermissionPage" /> class.
        /// </summary>
        /// <param name="safeAreaInsetsService">The safe area service instance that should be used.</param>
        /// <param name="displayService">The display service instance that should be used.</param>
        public AssistantRequestCameraPermissionPage(ISafeAreaInsetsService safeAreaInsetsService, IDisplayService displayService)
            : base(safeAreaInsetsService, displayService)
        {
            // The XAML root supplies the AssistantPageBase base type. Loading it here wires the
            // view model through Prism, after which the grant command and error text bindings
            // become active.
            this.InitializeComponent();
        }
    }
}
