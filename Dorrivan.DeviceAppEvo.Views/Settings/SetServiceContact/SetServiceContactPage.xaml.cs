/*
 * Code-behind for the service contact page: it hands the safe-area insets service to the shared
 * base page and then loads the compiled XAML layout.
 */
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.Settings.SetServiceContact
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetServiceContactPage : ContentPageBase
    {
        public SetServiceContactPage(ISafeAreaInsetsService safeAreaInsetsService) : base(safeAreaInsetsService)
        {
            InitializeComponent();
        }
    }
}
