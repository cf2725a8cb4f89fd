/*
 * Code-behind for a content page whose layout comes from XAML compiled at build time, with no
 * logic of its own.
 */
using Dorrivan.DeviceAppEvo.Views.Converter;
using Dorrivan.DeviceAppEvo.Views.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.Settings.SelectLanguage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectLanguagePage : ContentPage
    {
        public SelectLanguagePage()
        {
            // Builds the controls declared in the page's XAML; without this call the page stays
            // empty.
            InitializeComponent();
        }
    }
}
