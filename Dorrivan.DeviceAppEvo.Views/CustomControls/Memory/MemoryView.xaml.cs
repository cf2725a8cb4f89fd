/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Mvvm;

namespace Dorrivan.DeviceAppEvo.Views.CustomControls.Memory
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemoryView : ContentView
    {
        public MemoryView()
        {
            // Builds the XAML-declared children; without this call the view renders empty.
            InitializeComponent();
        }
    }
}
