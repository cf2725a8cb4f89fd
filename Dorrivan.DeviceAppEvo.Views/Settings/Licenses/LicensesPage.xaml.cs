/*
 * Code-behind for a XAML-compiled content page; it passes the safe-area insets service to its base
 * class and builds the page's markup.
 */
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.Settings.Licenses
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LicensesPage : ContentPageBase
    {
        public LicensesPage(ISafeAreaInsetsService safeAreaInsetsService) : base(safeAreaInsetsService)
        {
            InitializeComponent();
        }
    }
}
