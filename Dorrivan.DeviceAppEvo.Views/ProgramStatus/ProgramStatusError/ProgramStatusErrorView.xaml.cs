/*
 * Code-behind for a XAML-compiled view; the constructor's InitializeComponent builds the elements
 * declared in the XAML markup.
 */
using Dorrivan.DeviceAppEvo.Views.ProgramStatus.GenericProgramStatus;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.ProgramStatus.ProgramStatusError
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgramStatusErrorView
    {
        public ProgramStatusErrorView()
        {
            InitializeComponent();
        }
    }
}
