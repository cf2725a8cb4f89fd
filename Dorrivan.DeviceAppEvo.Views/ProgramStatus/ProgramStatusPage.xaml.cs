/*
 * Code-behind of the program status page: it passes the safe area insets service to
 * ContentPageBase and loads the compiled XAML.
 */
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.ProgramStatus
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgramStatusPage : ContentPageBase
    {
        public ProgramStatusPage(ISafeAreaInsetsService safeAreaInsetsService) : base(safeAreaInsetsService)
        {
            InitializeComponent();
        }
    }
}
