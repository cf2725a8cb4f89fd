/*
 * Code-behind for an assistant page whose XAML markup is compiled at build time, as the
 * XamlCompilation attribute requests.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;

namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantEditDeviceDesignation
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AssistantEditDeviceDesignationPage : AssistantPageBase
	{
		public AssistantEditDeviceDesignationPage(ISafeAreaInsetsService safeAreaInsetsService, IDisplayService displayService) : base(safeAreaInsetsService, displayService)
		{
			// Creates the controls declared in the page's XAML; any named elements stay null until
			// this call runs.
			InitializeComponent ();
		}
	}
}
