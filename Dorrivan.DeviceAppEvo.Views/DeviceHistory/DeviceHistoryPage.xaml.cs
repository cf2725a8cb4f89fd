/*
 * Constructs a view by loading its compiled XAML markup.
 */
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.DeviceHistory
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DeviceHistoryPage
	{
		public DeviceHistoryPage()
		{
			// Named elements from the markup are unset before this call.
			InitializeComponent();
		}
	}
}
