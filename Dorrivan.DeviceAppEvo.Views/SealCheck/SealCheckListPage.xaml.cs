/*
 * Page code-behind that passes the safe-area insets service to its base constructor, then loads
 * its compiled XAML layout.
 */
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Dorrivan.DeviceAppEvo.Views.SealCheck
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class SealCheckListPage : ContentPageBase
  {

    public SealCheckListPage(ISafeAreaInsetsService safeAreaInsetsService) : base(safeAreaInsetsService)
    {
      // Builds the controls declared in the paired XAML; named elements stay null until this runs.
      InitializeComponent();
    }
  }
}
