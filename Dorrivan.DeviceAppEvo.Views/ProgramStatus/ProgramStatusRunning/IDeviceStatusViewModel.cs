/*
 * Internal contract through which a status view model gets its Device set.
 */
using System.Runtime.CompilerServices;
using Dorrivan.DeviceAppEvo.Core;

namespace Dorrivan.DeviceAppEvo.Views.ProgramStatus.ProgramStatusRunning
{
    internal interface IDeviceStatusViewModel
    {
        Device Device { get; set; }
    }
}
