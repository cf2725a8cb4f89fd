/*
 * The assistant step where the user types the MELAview's address; the constructor passes the inset
 * and display services to the base page and then builds the controls from the compiled XAML.
 */
using Xamarin.Forms.Xaml;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;

namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantConnectMelaviewEnterIpAddress
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AssistantConnectMelaviewEnterIpAddressPage : AssistantPageBase
	{
		public AssistantConnectMelaviewEnterIpAddressPage(ISafeAreaInsetsService safeAreaInsetsService, IDisplayService displayService) : base(safeAreaInsetsService, displayService)
		{
			InitializeComponent ();
		}
	}
}
