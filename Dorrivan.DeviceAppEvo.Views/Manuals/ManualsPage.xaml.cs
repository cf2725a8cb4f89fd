/*
 * Code-behind of the manuals page: it only loads its compiled XAML and hands the safe area insets
 * service to the base page.
 */
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.Manuals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManualsPage : CheckNetworkConnectionPageBase
    {
        public ManualsPage(ISafeAreaInsetsService safeAreaInsetsService) : base(safeAreaInsetsService)
        {
            InitializeComponent();
        }
    }
}
