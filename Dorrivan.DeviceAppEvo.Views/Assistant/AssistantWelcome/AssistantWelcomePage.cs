/*
 * Code-behind for a compiled XAML assistant welcome page that hands its services to the base page
 * and keeps a placeholder element as wide as a badge.
 */
namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantWelcome
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    using Dorrivan.DeviceAppEvo.Views.Converter;

    using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
    using Dorrivan.Libs.App.SystemServices.Contracts;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssistantWelcomePage : AssistantPageBase
    {
        public AssistantWelcomePage(ISafeAreaInsetsService safeAreaInsetsService, IDisplayService displayService)
            : base(safeAreaInsetsService, displayService)
        {
            // Builds the XAML tree, which sets the Badge and Placeholder fields that the size
            // handler reads.
            this.InitializeComponent();
        }

        private void Badge_OnSizeChanged(object sender, System.EventArgs e)
        {
            // Copies the badge's laid-out width on each resize, so the placeholder keeps matching
            // the badge's width.
            this.Placeholder.WidthRequest = this.Badge.Width;
        }
    }
}
