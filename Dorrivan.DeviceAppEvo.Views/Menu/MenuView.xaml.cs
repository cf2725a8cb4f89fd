/*
 * Code-behind for a XAML menu page that loads its compiled layout and keeps it inside the iOS safe
 * area.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.Menu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuView : ContentPage
    {
        public MenuView()
        {
            InitializeComponent();

            // Only affects iOS, where it insets the page content away from the notch and status
            // bar.
            On<iOS>().SetUseSafeArea(true);
        }
    }
}
