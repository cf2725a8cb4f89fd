/*
 * Holds the settings property name EnableDemoMode, fixed at compile time by nameof.
 */
namespace Dorrivan.DeviceAppEvo.Core
{
	public static class Constants
	{
		#region Public Fields

		public static readonly string EnableDemoModePropertyName = nameof(Settings.EnableDemoMode);

		#endregion Public Fields

	}
}
