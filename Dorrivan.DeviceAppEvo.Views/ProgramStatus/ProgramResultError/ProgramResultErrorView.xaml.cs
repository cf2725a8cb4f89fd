/*
 * Code-behind for a Xamarin.Forms view whose layout is declared in its paired XAML, compiled at
 * build time.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.ProgramStatus.ProgramResultError
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgramResultErrorView
    {
        public ProgramResultErrorView()
        {
            // Builds the element tree declared in the XAML.
            this.InitializeComponent();
        }
    }
}
