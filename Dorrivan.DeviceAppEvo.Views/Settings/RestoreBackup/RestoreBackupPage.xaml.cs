/*
 * Code-behind for a Xamarin.Forms page with compiled XAML that passes the insets service to its
 * base class.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;

namespace Dorrivan.DeviceAppEvo.Views.Settings.RestoreBackup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RestoreBackupPage : ContentPageBase
    {
        public RestoreBackupPage(ISafeAreaInsetsService safeAreaInsetsService) : base(safeAreaInsetsService)
        {
            // Builds the controls declared in the page's XAML, so named elements are only usable
            // after this call.
            InitializeComponent();
        }
    }
}
