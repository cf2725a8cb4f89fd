/*
 * A resource dictionary whose entries are declared in its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DarkTheme : ResourceDictionary
    {
        public DarkTheme ()
        {
            // Loads the XAML-declared resources into this dictionary.
            InitializeComponent ();
        }
    }
}
