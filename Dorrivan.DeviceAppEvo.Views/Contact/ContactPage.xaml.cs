/*
 * Code-behind for a compiled XAML page that hands a safe-area insets service to its base class.
 */
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.ContactUs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactPage : ContentPageBase
    {
        public ContactPage(ISafeAreaInsetsService safeAreaInsetsService) : base(safeAreaInsetsService)
        {
            // Builds the controls declared in the page's XAML.
            this.InitializeComponent();
        }
    }
}
