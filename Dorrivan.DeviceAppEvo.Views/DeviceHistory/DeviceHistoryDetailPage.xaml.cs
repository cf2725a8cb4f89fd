/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.DeviceHistory
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceHistoryDetailPage : ContentPage
    {
        public DeviceHistoryDetailPage()
        {
            // Builds the XAML-declared controls, so they exist only after this call.
            this.InitializeComponent();
        }
    }
}
