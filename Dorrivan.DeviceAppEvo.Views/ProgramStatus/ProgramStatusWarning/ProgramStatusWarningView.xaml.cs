/*
 * Xamarin.Forms view that extends the generic program status view with its own compiled XAML
 * layout.
 */
namespace Dorrivan.DeviceAppEvo.Views.ProgramStatus.ProgramStatusWarning
{
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ProgramStatusWarningView : global::Dorrivan.DeviceAppEvo.Views.ProgramStatus.GenericProgramStatus.GenericProgramStatusView
    {
        public ProgramStatusWarningView()
        {
            // Builds the elements declared in this view's XAML; without this call none of them
            // appear.
            this.InitializeComponent();
        }
    }
}
