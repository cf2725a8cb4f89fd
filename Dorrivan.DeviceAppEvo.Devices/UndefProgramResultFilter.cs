/*
 * Replaces the current device snapshot with the last element of its history when the current
 * snapshot reports cycle end with result code 0 and history is non-empty. In every other case the
 * current snapshot passes through unchanged.
 */
using System.Linq;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Devices.Contracts;

namespace Dorrivan.DeviceAppEvo.Devices
{
    public class UndefProgramResultFilter : IDeviceStateFilter
    {
        public Device FilterDeviceState(Device currentState, Device[] historicStates)
        {
            if (ShouldApplyFilter(currentState, historicStates))
            {
                return GetLastHistoricState(historicStates);
            }

            return currentState;
        }

        private static bool ShouldApplyFilter(Device currentState, Device[] historicStates)
        {
            // Requiring at least one historic state guarantees that the last-index lookup below
            // has an element to return.
            return currentState.State == DeviceState.CycleEnd && 
                   currentState.ProgramResultCode == 0 &&                   
                   historicStates.Any();
        }

        private static Device GetLastHistoricState(Device[] historicStates)
        {
            return historicStates[historicStates.Length-1];
        }
    }
}
