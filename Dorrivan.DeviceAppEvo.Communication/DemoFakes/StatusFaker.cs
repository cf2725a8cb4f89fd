/*
 * Keeps the last simulated status of one device and advances it on each GetNewStatus call as a
 * time-driven state machine. A running program gains ten simulated seconds per real second and
 * switches to Error once its duration is reached. Error, StrIss and StrOp return to StandBy after
 * 20 seconds. StandBy after 20 seconds, and Unknown at once, are replaced by a random status from
 * the factories. With no usable old status (null or NotPresent), a random status is drawn
 * directly.
 */
using System;
using Dorrivan.DeviceAppEvo.Core;

namespace Dorrivan.DeviceAppEvo.Communication.DemoFakes
{
    internal class StatusFaker : IStatusFaker
    {
        private readonly Random _randomNumberGenerator;
        private readonly IStatusFactory[] _statusFactories;
        private Device _device;

        public StatusFaker(IStatusFactory[] statusFactories, Random randomNumberGenerator, Device device)
        {
            _statusFactories = statusFactories;
            _randomNumberGenerator = randomNumberGenerator;
            _device = device;
        }

        public Device GetNewStatus(Device device)
        {
            // Writes the caller's designation onto the stored status before the next status is
            // derived from it.
            _device.Designation = device.Designation;

            var newDevice = GetNextStatus();
            // The result becomes the base for the following call.
            _device = newDevice;
            return newDevice;
        }

        private static void SwitchState(Device currentDevice, DeviceState state)
        {
            currentDevice.State = state;
            currentDevice.ChangedToDeviceStateAt = DateTime.Now;
        }

        private Device GetNextStatus()
        {
            if (HasOldStatus())
            {
                return GetNextStatusFrom(GetOldStatus());
            }

            return GetRandomStatus();
        }

        private Device GetNextStatusFrom(Device deviceOld)
        {
            var device = deviceOld.Copy();

            // ProgramProgress is nullable, and a lifted comparison against null is false. So if
            // progress or duration is null, neither Program branch runs.
            if (deviceOld.State == DeviceState.Program && deviceOld.ProgramProgress < deviceOld.ProgramDuration)
            {
                // Calculate progress
                device.ProgramProgress = TimeSpan.FromMinutes(System.Math.Round((DateTime.Now - deviceOld.ChangedToDeviceStateAt).TotalSeconds * 10 / 60));
                // Progress in minutes equals elapsed real seconds times 10 / 60, rounded. For
                // example, 90 s elapsed gives 15 minutes, and a 20-minute program finishes after
                // about 120 s.
                TimeSpan progressTimeSpan = device.ProgramProgress.Value;
                var progress = (float)progressTimeSpan.TotalMinutes;

                // Calculate temperature and pressure
                if (progress <= 10)
                {
                    // Heats linearly from 20 °C and 1 bar at 0 minutes to 134 °C and 2 bar at 10
                    // minutes. For example, 5 minutes gives 77 °C and 1.5 bar. Between 10 and 15
                    // minutes, and after 25, the copied values stay unchanged.
                    device.TemperatureInDegreeCelsius = 20.0F + progress * 11.4F;
                    device.PressureInBar = 1.0F + progress * 0.1F;
                }
                else if (progress > 15 && progress <= 25)
                {
                    // Cools back from 134 °C and 2 bar at 15 minutes to 20 °C and 1 bar at 25
                    // minutes. For example, 20 minutes gives 77 °C and 1.5 bar.
                    device.TemperatureInDegreeCelsius = (133.0F + 1F) - (progress - 15) * 11.4F;
                    device.PressureInBar = 2.0F - (progress - 15) * 0.1F;
                }
            }
            else if (deviceOld.State == DeviceState.Program && deviceOld.ProgramProgress >= deviceOld.ProgramDuration)
            {
                // Progress reached the duration on the previous call, so this call switches to
                // Error.
                SwitchState(device, DeviceState.Error);
            }
            else if (deviceOld.State == DeviceState.Error)
            {
                if ((DateTime.Now - deviceOld.ChangedToDeviceStateAt).TotalSeconds > 20)
                {
                    SwitchState(device, DeviceState.StandBy);
                }
            }
            else if (deviceOld.State == DeviceState.StrIss || deviceOld.State == DeviceState.StrOp)
            {
                if ((DateTime.Now - deviceOld.ChangedToDeviceStateAt).TotalSeconds > 20)
                {
                    SwitchState(device, DeviceState.StandBy);
                }
            }
            else if (deviceOld.State == DeviceState.StandBy && (DateTime.Now - deviceOld.ChangedToDeviceStateAt).TotalSeconds > 20
                     || (deviceOld.State == DeviceState.NotPresent || deviceOld.State == DeviceState.Unknown))
            {
                // The copy is discarded, and the lines below restore the IP address and family on
                // the new status.
                device = GetRandomStatus();
            }

            // These fields are taken from the old status in every branch, so random statuses keep
            // the device's address and family.
            device.IpAddress = deviceOld.IpAddress;
            device.DeviceFamily = deviceOld.DeviceFamily;
            device.Timestamp = DateTime.Now;

            return device;
        }

        private Device GetOldStatus()
        {
            return _device;
        }

        private Device GetRandomStatus()
        {
            // Each factory is equally likely. With the two factories from StatusFakerFactory,
            // stand-by and program-running each come up half the time.
            var device = _statusFactories[_randomNumberGenerator.Next(0, _statusFactories.Length)].CreateStatus();
            // _device is null when the faker was created without a device, hence the
            // null-conditional access.
            device.IpAddress = _device?.IpAddress;
            device.CopyPersistentPropertiesFrom(_device);
            device.TypeShorthand = _device?.TypeShorthand;
            return device;
        }

        private bool HasOldStatus()
        {
            return _device != null && _device.State != DeviceState.NotPresent;
        }
    }
}
