/*
 * Decides whether a device should be fetched again, from the shared history of states and a
 * per-instance set of serial numbers marked as updating. A device with no stored state always
 * qualifies; otherwise it qualifies only when not marked and its last stored state is more than
 * five seconds from now. An update is bracketed by SetIsUpdating(true) and SetIsUpdating(false) on
 * the same instance.
 */
using System;
using System.Collections.Generic;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Devices.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;

namespace Dorrivan.DeviceAppEvo.Devices
{
    public class DeviceUpdateChecker : IDeviceUpdateChecker
    {
        private readonly IDeviceHistoryProvider _deviceHistoryProvider;
        private readonly ITimestampProvider _timestampProvider;
        /// <summary>
        /// Marks live only in this instance, and DevicesModule registers the checker as transient,
        /// so each resolved checker has its own set.
        /// </summary>
        private readonly HashSet<string> _updatingDevices;
        private readonly object _lockObject;

        public DeviceUpdateChecker(IDeviceHistoryProvider deviceHistoryProvider, ITimestampProvider timestampProvider)
        {
            _deviceHistoryProvider = deviceHistoryProvider;
            _timestampProvider = timestampProvider;
            _updatingDevices = new HashSet<string>();
            _lockObject = new object();
        }

        public bool ShouldUpdate(Device device)
        {
            lock (_lockObject)
            {
                // Checked first, so a device without history qualifies even while marked as
                // updating.
                if (!_deviceHistoryProvider.HasAnyStoredStates(device))
                {
                    return true;
                }

                if (!IsUpdating(device) && IsLastUpdateOlderThan(device, 5))
                {
                    return true;
                }

                return false;
            }
        }

        public void SetIsUpdating(Device device, bool isUpdating)
        {
            lock (_lockObject)
            {
                if (isUpdating)
                {
                    AddUpdateState(device);
                }
                else
                {
                    RemoveUpdateState(device);
                }
            }
        }

        private bool IsUpdating(Device device)
        {
            return _updatingDevices.Contains(device.SerialNumber);
        }

        private bool IsLastUpdateOlderThan(Device device, int timeInSeconds)
        {
            var currentTime = _timestampProvider.GetTimestamp();
            var lastDevice = _deviceHistoryProvider.GetLastState(device);

            // Strictly greater: with the last state at 10:00:00, now 10:00:05 gives 5 and false,
            // 10:00:06 gives 6 and true. Math.Abs makes a last timestamp in the future count the
            // same way.
            return GetIntervalInSeconds(currentTime, lastDevice.Timestamp) > timeInSeconds;
        }

        private double GetIntervalInSeconds(DateTime dateTime1, DateTime dateTime2)
        {
            return Math.Abs((dateTime1 - dateTime2).TotalSeconds);
        }

        private void AddUpdateState(Device device)
        {
            _updatingDevices.Add(device.SerialNumber);
        }

        private void RemoveUpdateState(Device device)
        {
            _updatingDevices.Remove(device.SerialNumber);
        }
    }
}
