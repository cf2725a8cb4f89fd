/*
 * A compiled XAML page that hands its safe-area insets service to the base page.
 */
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.IssueSolution
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IssueSolutionPage : ContentPageBase
    {
        public IssueSolutionPage(ISafeAreaInsetsService safeAreaInsetsService):base(safeAreaInsetsService)
        {
            // Builds the XAML-declared controls after the base constructor has run.
            InitializeComponent();
        }
    }
}
