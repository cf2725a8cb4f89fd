/*
 * Code-behind for the imprint page: passes the safe-area insets service to the ContentPageBase
 * base class, then loads the compiled XAML.
 */
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;

using Prism.Mvvm;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.Settings.Imprint
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImprintPage : ContentPageBase 
    {
		public ImprintPage(ISafeAreaInsetsService safeAreaInsetsService) : 
				base(safeAreaInsetsService)
		{
			InitializeComponent();
		}
	}
}
