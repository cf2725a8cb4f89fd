/*
 * Creates a simulated running-program status stamped with the current time, with zero progress, a
 * random duration and a random program name.
 */
using System;
using Dorrivan.DeviceAppEvo.Core;

namespace Dorrivan.DeviceAppEvo.Communication.DemoFakes
{
    public class ProgramRunningStatusFactory : IStatusFactory
    {
        /// <summary>
        /// Supplied by the caller, so it can be shared with other fakes.
        /// </summary>
        private readonly Random _randomNumberGenerator;
        private readonly string[] _programNames = new string[]
        {
            "Care-B Program",
            "Care-S Program",
            "Care-Intensive Program",
            "Care-Therm Program",
            "Eco-B Program",
            "Gentle-B Program"
        };

        public ProgramRunningStatusFactory(Random randomNumberGenerator)
        {
            _randomNumberGenerator = randomNumberGenerator;
        }

        public Device CreateStatus()
        {
            var device = new Device();
            device.State = DeviceState.Program;
            device.ChangedToDeviceStateAt = DateTime.Now;

            // Next excludes its upper bound, so the duration is 20 to 120 whole minutes.
            device.ProgramDuration = TimeSpan.FromMinutes(_randomNumberGenerator.Next(20, 121));
            device.ProgramProgress = TimeSpan.Zero;
            // Picks any index from 0 to Length - 1 with equal chance.
            device.ProgramName = _programNames[_randomNumberGenerator.Next(_programNames.Length)];
            return device;
        }
    }
}
