/*
 * Creates a simulated stand-by status stamped with the current time and no other fields set.
 */
using System;
using Dorrivan.DeviceAppEvo.Core;

namespace Dorrivan.DeviceAppEvo.Communication.DemoFakes
{
    internal class StandByStatusFactory : IStatusFactory
    {
        public Device CreateStatus()
        {
            var device = new Device();
            device.State = DeviceState.StandBy;
            device.ChangedToDeviceStateAt = DateTime.Now;
            return device;
        }
    }
}
