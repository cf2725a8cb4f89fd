/*
 * Xamarin.Forms code-behind that only loads the layout declared in its partial XAML counterpart.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.ProgramStatus.ProgramResultSuccess
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgramResultSuccessView
    {
        public ProgramResultSuccessView()
        {
            // Loads the XAML markup; without this call the view shows no content.
            this.InitializeComponent();
        }
    }
}
