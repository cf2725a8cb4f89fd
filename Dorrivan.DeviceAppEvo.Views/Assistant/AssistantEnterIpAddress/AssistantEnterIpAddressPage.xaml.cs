/*
 * Code-behind for an assistant page that hands both services to AssistantPageBase and loads its
 * build-time compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;

namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantEnterIpAddress
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AssistantEnterIpAddressPage : AssistantPageBase
	{
		/// <summary>
		/// The page keeps no state of its own and passes both services on unchanged.
		/// </summary>
		public AssistantEnterIpAddressPage(ISafeAreaInsetsService safeAreaInsetsService, IDisplayService displayService) : base(safeAreaInsetsService, displayService)
		{
			InitializeComponent ();
		}
	}
}
