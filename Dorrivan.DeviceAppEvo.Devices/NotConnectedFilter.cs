/*
 * Hides a short NotConnected reading: while within the timeout after the last historic state, that
 * state is returned in its place.
 */
using System;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Devices.Contracts;

namespace Dorrivan.DeviceAppEvo.Devices
{
    public class NotConnectedFilter : IDeviceStateFilter
    {
        private readonly TimeSpan _timeout;

        public NotConnectedFilter(TimeSpan timeout)
        {
            _timeout = timeout;
        }

        public Device FilterDeviceState(Device currentState, Device[] historicStates)
        {
            if (ShouldFilterState(currentState, historicStates))
            {
                // Returns the stored object itself, not a copy.
                return GetLastDeviceState(historicStates);
            }

            return currentState;
        }

        private bool ShouldFilterState(Device currentState, Device[] historicStates)
        {
            return IsNotConnected(currentState) && HasNotExceededTimeout(currentState, historicStates);
        }

        private bool IsNotConnected(Device currentState)
        {
            return currentState.State == DeviceState.NotConnected;
        }

        private bool HasNotExceededTimeout(Device currentState, Device[] historicStates)
        {
            // Strictly less: with a 30-second timeout and the last state at 10:00:00, NotConnected
            // at 10:00:20 is hidden, at 10:00:30 it passes. With empty history nothing is hidden.
            return historicStates.Length != 0 && currentState.Timestamp - GetLastDeviceState(historicStates).Timestamp < _timeout;
        }

        private Device GetLastDeviceState(Device[] historicStates)
        {
            return historicStates[historicStates.Length - 1];
        }
    }
}
