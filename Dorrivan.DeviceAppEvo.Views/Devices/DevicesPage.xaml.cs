/*
 * Builds the devices page: passes the safe-area insets service to the base page, loads the XAML,
 * then applies iOS-only status bar and title settings.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

using Dorrivan.Libs.App.SafeAreaInsets.Contracts;

namespace Dorrivan.DeviceAppEvo.Views.Devices
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DevicesPage : ContentPageBase
	{
		public DevicesPage(ISafeAreaInsetsService safeAreaInsetsService) : base(safeAreaInsetsService)
		{
			InitializeComponent();

			// Only the iOS renderer reads these values; other platforms ignore them.
			On<iOS>().SetPreferredStatusBarUpdateAnimation(UIStatusBarAnimation.Slide);
			On<iOS>().SetLargeTitleDisplay(LargeTitleDisplayMode.Automatic);
		}
	}
}
