/*
 * Code-behind for the privacy statement page: it passes the safe-area insets service to the shared
 * base page and then builds the XAML-defined layout.
 */
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.Libs.App.Globalization.Contracts;

namespace Dorrivan.DeviceAppEvo.Views.PrivacyStatement
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivacyStatementPage : ContentPageBase
    {
        public PrivacyStatementPage(ISafeAreaInsetsService safeAreaInsetsService)
            : base(safeAreaInsetsService)
        {
            // Creates the elements declared in the page's XAML, so it must run before anything in
            // the constructor touches them.
            InitializeComponent();
        }
    }
}
