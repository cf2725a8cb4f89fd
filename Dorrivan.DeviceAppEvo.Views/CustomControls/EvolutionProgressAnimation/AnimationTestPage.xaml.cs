/*
 * Xamarin.Forms content page whose layout comes entirely from its XAML, which is compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.CustomControls.EvolutionProgressAnimation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnimationTestPage : ContentPage
    {
        public AnimationTestPage()
        {
            // Named XAML elements stay null until this call completes.
            InitializeComponent();
        }
    }
}
