/*
 * Rewrites one reading: a device whose type shorthand starts with "10E-", running program 7 in
 * state Boil with result code 0, is returned as a copy with result code 1. Every other state is
 * returned as the same object, and history is not consulted.
 */
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Devices.Contracts;

namespace Dorrivan.DeviceAppEvo.Devices
{
    class ConductivityStatusBugFilter : IDeviceStateFilter
    {
        public ConductivityStatusBugFilter()
        {
            
        }

        public Device FilterDeviceState(Device currentState, Device[] historicStates)
        {
            if (ShouldApplyFilter(currentState))
            {
                Device result = currentState.Copy();
                result.ProgramResultCode = 1;
                return result;
            }
            return currentState;
        }

        private static bool ShouldApplyFilter(Device currentState)
        {
            // A null shorthand counts as not matching instead of throwing.
            var isConductivity = currentState.TypeShorthand?.StartsWith("10E-") ?? false;

            return  isConductivity && currentState.ProgramNumber==7 && currentState.State==DeviceState.Boil && currentState.ProgramResultCode == 0;
        }
    }
}
