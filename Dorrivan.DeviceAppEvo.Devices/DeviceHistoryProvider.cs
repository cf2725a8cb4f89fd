/*
 * Keeps an in-memory history of device states per serial number, storing Copy() results rather
 * than the caller's objects. Every public member reaches the dictionary only under one lock, and
 * the private helpers IsInitialized, AddToList and InitializeForDevice take no lock and rely on
 * being called inside it. HasChangedState compares a new reading with the last stored one, and
 * GetDeviceHistory returns a snapshot array, optionally narrowed to given states.
 */
using System.Collections.Generic;
using System.Linq;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Devices.Contracts;

namespace Dorrivan.DeviceAppEvo.Devices
{
    public class DeviceHistoryProvider : IDeviceHistoryProvider
    {
        /// <summary>
        /// Serial number to its states in insertion order; the last entry is the latest state.
        /// </summary>
        private readonly Dictionary<string, List<Device>> _savedDeviceStates;
        private readonly object _lockObject;

        public DeviceHistoryProvider()
        {
            _savedDeviceStates = new Dictionary<string, List<Device>>();
            _lockObject = new object();
        }

        public void AddState(Device device)
        {
            lock (_lockObject)
            {
                if (!IsInitialized(device))
                {
                    InitializeForDevice(device);
                }

                AddToList(device);
            }
        }

        public void UpdateLastState(Device device)
        {
            lock (_lockObject)
            {
                // Throws KeyNotFoundException if AddState was never called for this serial number,
                // and ArgumentOutOfRangeException if its list is empty, e.g. after RemoveState
                // removed every entry.
                var state = _savedDeviceStates[device.SerialNumber];
                state[state.Count - 1] = device.Copy();
            }
        }

        public Device[] GetDeviceHistory(Device device, params DeviceState[] statesToFilterFor)
        {
            if (!HasAnyStoredStates(device))
            {
                return new Device[0];
            }

            var deviceStates = GetAllDeviceStates(device);
            return FilterDeviceHistory(deviceStates, statesToFilterFor);
        }

        public bool HasChangedState(Device device)
        {
            if (!HasAnyStoredStates(device))
            {
                // With no history every reading counts as a change.
                return true;
            }

            Device storedDevice = GetLastState(device);
            return HasChangedState(storedDevice, device);
        }

        public void RemoveState(Device device)
        {
            lock (_lockObject)
            {
                if (!IsInitialized(device))
                {
                    return;
                }

                // Remove matches by Device's Equals while stored entries are Copy() results, so
                // whether anything is removed depends on how Device defines equality. An emptied
                // list keeps its key.
                _savedDeviceStates[device.SerialNumber].Remove(device);
            }
        }

        public bool HasAnyStoredStates(Device device)
        {
            lock (_lockObject)
            {
                return _savedDeviceStates.ContainsKey(device.SerialNumber) &&
                       _savedDeviceStates[device.SerialNumber].Count > 0;
            }
        }

        public Device GetLastState(Device device)
        {
            lock (_lockObject)
            {
                // Throws if the serial number is unknown or its list is empty; HasChangedState and
                // DeviceUpdateChecker check HasAnyStoredStates first.
                return _savedDeviceStates[device.SerialNumber].Last();
            }
        }

        private bool IsInitialized(Device device)
        {
            return _savedDeviceStates.ContainsKey(device.SerialNumber);
        }

        private bool HasChangedState(Device oldState, Device newState)
        {
            if (oldState.State != newState.State)
            {
                return true;
            }

            // In these two states a changed event number counts as a new state even when State is
            // equal, e.g. EventBlocked with event 3 then event 4 returns true.
            if (newState.State == DeviceState.EventBlocked || newState.State == DeviceState.CurrentEventActive)
            {
                return newState.EventNumber != oldState.EventNumber;
            }

            return false;
        }

        private void AddToList(Device device)
        {
            _savedDeviceStates[device.SerialNumber].Add(device.Copy());
        }

        private Device[] FilterDeviceHistory(Device[] deviceHistory, DeviceState[] statesToFilterFor)
        {
            // An empty params array means no filtering.
            if (statesToFilterFor.Length == 0)
            {
                return deviceHistory;
            }

            return deviceHistory.Where(device => statesToFilterFor.Contains(device.State)).ToArray();
        }

        private Device[] GetAllDeviceStates(Device device)
        {
            lock (_lockObject)
            {
                return _savedDeviceStates[device.SerialNumber].ToArray();
            }
        }

        private void InitializeForDevice(Device device)
        {
            _savedDeviceStates.Add(device.SerialNumber, new List<Device>());
        }
    }
}
