/*
 * Decides program success from one device snapshot: true only when the device is at cycle end and
 * its result code is in a fixed accepted set.
 */
using System.Linq;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Devices.Contracts;

namespace Dorrivan.DeviceAppEvo.Devices
{
    internal class ProgramResultProvider : IProgramResultProvider
    {
        /// <summary>
        /// Codes outside this set fail even at cycle end; for example, code 2 gives false.
        /// </summary>
        private readonly int[] _programSuccessResults = {1, 3, 5, 6};

        public bool WasProgramSuccessful(Device device)
        {
            bool isCycleEnd = device.State == DeviceState.CycleEnd;
            bool isPresentInSuccessValues = _programSuccessResults.Contains(device.ProgramResultCode);
            if (isCycleEnd && isPresentInSuccessValues)
            {
                return true;
            }

            return false;
        }
    }
}
