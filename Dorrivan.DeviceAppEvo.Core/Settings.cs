/*
 * Adds to the base settings a flag for preventing device sleep, an IP address, and one switch per
 * device family for turning off connectivity help.
 */
using Dorrivan.Libs.App.Core;

namespace Dorrivan.DeviceAppEvo.Core
{
	public class Settings : SettingsBase
	{
		#region Public Properties

		public bool PreventDeviceSleepMode { get; set; }
		public string MelaviewIpAddress { get; set; }
		public bool DisableMelathermConnectivityHelp { get; set; }
		public bool DisablePremiumConnectivityHelp { get; set; }
		public bool DisableMelaviewConnectivityHelp { get; set; }

		#endregion Public Properties
	}
}
