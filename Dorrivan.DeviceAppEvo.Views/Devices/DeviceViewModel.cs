/*
 * Wraps a core Device for display in a Xamarin.Forms view. It copies the device's designation,
 * state, running flag and remaining time into bindable properties, and gets the status image,
 * status text and type label from delegates passed to the constructor. Assigning Device is the one
 * step that refreshes all of these values, and each setter raises PropertyChanged only when its
 * value actually changes. DeviceImageSource and StatusBackgroundColor are not part of that refresh
 * and change only when set directly.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Dorrivan.DeviceAppEvo.Core;

using Xamarin.Forms;

using Device = Dorrivan.DeviceAppEvo.Core.Device;

namespace Dorrivan.DeviceAppEvo.Views.Devices
{
    public class DeviceViewModel : INotifyPropertyChanged
    {
        #region fields

        /// <summary>
        /// Supplied by the caller, so image and text choices live outside this class; each one is
        /// invoked with the current device on every Device assignment.
        /// </summary>
        private readonly Func<Device, string> _getStatusImageSource;
        private readonly Func<Device, string> _getStatusText;
        private Device _device;
        private string _deviceImageSource;
        private string _deviceName;
        private string _deviceType;
        private bool _programRunning;
        private DeviceState _programStatus;
        private string _remainingMinutes;
        private string _status;
        private Color _statusBackgroundColor;
        private string _statusImageSource;

        /// <summary>
        /// Called by GetDeviceType with the device that was just assigned.
        /// </summary>
        private Func<Device, string> _getDeviceType;

        #endregion

        #region Ctor

        /// <summary>
        /// The delegates are stored before Device is assigned because the Device setter invokes all
        /// three right away; the device must be non-null, since the setter reads its State.
        /// </summary>
        public DeviceViewModel(Device device, Func<Device, string> getStatusImageSource, Func<Device, string> getStatusText, Func<Device, string> getDeviceType)
        {
            _getStatusImageSource = getStatusImageSource;
            _getStatusText = getStatusText;
            _getDeviceType = getDeviceType;
            this.Device = device;
        }

        /// <summary>
        /// Leaves all three delegates null, so Device must not be assigned on an instance built
        /// this way.
        /// </summary>
        public DeviceViewModel() { }
        #endregion

        #region Evenets
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Properties

        public Device Device
        {
            get => _device;
            set
            {
                // The backing field is set first because the helper methods read the current
                // device. No PropertyChanged event is raised for Device itself, only for the
                // derived properties whose values change.
                _device = value;
                this.ProgramStatus = value.State;

                DeviceName = value.Designation;
                DeviceType = GetDeviceType();
                // Example: a device in DeviceState.Running gives ProgramRunning true; any other
                // state gives false.
                ProgramRunning = value.State == DeviceState.Running;
                StatusImageSource = GetStatusImageSource();
                Status = GetStatusText();
                RemainingMinutes = value.GetRemainingTime();
            }
        }

        public string DeviceImageSource
        {
            get => _deviceImageSource;
            set
            {
                // Same guard as the other setters: an unchanged value raises no event, so
                // reassigning a device with identical data leaves bindings quiet.
                if (value == _deviceImageSource)
                    return;
                _deviceImageSource = value;
                OnPropertyChanged();
            }
        }
        public string DeviceName
        {
            get => _deviceName;
            set
            {
                if (value == _deviceName)
                    return;
                _deviceName = value;
                OnPropertyChanged();
            }
        }

        public string DeviceType
        {
            get => _deviceType;
            set
            {
                if (value == _deviceType)
                    return;
                _deviceType = value;
                OnPropertyChanged();
            }
        }

        public bool ProgramRunning
        {
            get => _programRunning;
            set
            {
                if (value == _programRunning)
                    return;
                _programRunning = value;
                OnPropertyChanged();
            }
        }

        public DeviceState ProgramStatus
        {
            get => _programStatus;
            set
            {
                if (value == _programStatus)
                    return;
                _programStatus = value;
                OnPropertyChanged();
            }
        }

        public string RemainingMinutes
        {
            get => _remainingMinutes;
            set 
            {
                if (value == _remainingMinutes)
                    return;
                _remainingMinutes = value;
                OnPropertyChanged();
            }
        }

        public string Status
        {
            get => _status;
            set
            {
                // Equals(object, object) treats two nulls as equal and compares strings by value,
                // so this behaves like the == checks in the other setters.
                if (Equals(value, _status))
                    return;
                _status = value;
                OnPropertyChanged();
            }
        }

        public Color StatusBackgroundColor
        {
            get => _statusBackgroundColor;
            set
            {
                // Color is a struct compared by value, so setting the same color twice raises at
                // most one event.
                if (value.Equals(_statusBackgroundColor))
                    return;
                _statusBackgroundColor = value;
                OnPropertyChanged();
            }
        }

        public string StatusImageSource
        {
            get => _statusImageSource;
            set
            {
                if (value == _statusImageSource)
                    return;
                _statusImageSource = value;
                OnPropertyChanged();
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// CallerMemberName fills in the calling property's name, for example "Status" from the
        /// Status setter; the null-conditional invoke skips the call when nothing is subscribed.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private string GetStatusImageSource()
        {
            return _getStatusImageSource(_device);
        }

        private string GetStatusText()
        {
            return _getStatusText(_device);
        }

        /// <summary>
        /// Reads the public Device getter, which returns _device, so it sees the same instance as
        /// the other two helpers.
        /// </summary>
        private string GetDeviceType()
        {

            return _getDeviceType(this.Device);
        }

        #endregion
    }
}
