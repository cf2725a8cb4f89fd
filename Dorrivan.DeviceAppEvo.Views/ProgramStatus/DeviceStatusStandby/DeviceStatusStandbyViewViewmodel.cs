/*
 * A standby view model that derives temperature, pressure, image and header text from the assigned
 * device. Assigning Device recomputes IsAutoclave and raises notifications for the four derived
 * properties so that bound UI reads them again. While no device is set, the numbers read 0 and the
 * strings read empty. The image comes from an injected config dictionary keyed by type shorthand,
 * and the header comes from an injected IStatusUiRepresentation.
 */
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Views.Devices;
using Dorrivan.DeviceAppEvo.Views.ProgramStatus.ProgramStatusRunning;
using Dorrivan.Libs.App.Configuration.Contracts;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Dorrivan.DeviceAppEvo.Views.ProgramStatus.DeviceStatusStandby
{
    class DeviceStatusStandbyViewViewmodel : INotifyPropertyChanged, IDeviceStatusViewModel
    {

        private readonly IConfigDictionary<string> _deviceImagesDictionary;
        private readonly IStatusUiRepresentation _statusUiRepresentation;

        public DeviceStatusStandbyViewViewmodel(IConfigDictionary<string> deviceImagesDictionary, IStatusUiRepresentation statusUiRepresentation)
        {
            this._deviceImagesDictionary = deviceImagesDictionary;
            _statusUiRepresentation = statusUiRepresentation;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private Device _device;

        public Device Device
        {
            get { return _device; }
            set 
            { 
                _device = value;
                // The IsAutoclave setter raises its own notification only when the value actually
                // changes.
                this.IsAutoclave = Core.Device.IsAutoclave(value);
                // These names are string literals, so they must match the property names exactly
                // or bound UI will not refresh.
                this.OnPropertyChanged("TemperatureInDegreeCelsius");
                this.OnPropertyChanged("PressureInBar");
                this.OnPropertyChanged("DeviceImage");
                this.OnPropertyChanged("Header");

            }
        }


        /// <summary>
        /// With no device the ?? turns the missing value into 0.
        /// </summary>
        public double TemperatureInDegreeCelsius => this._device?.TemperatureInDegreeCelsius ?? 0;

        public double PressureInBar => this._device?.PressureInBar ?? 0;


        public string DeviceImage => _device == null ? string.Empty : this._deviceImagesDictionary[_device.TypeShorthand];

        /// <summary>
        /// StatusText is called only for a non-null device.
        /// </summary>
        public string Header => _device == null ? string.Empty : this._statusUiRepresentation.StatusText(_device);

        public bool IsAutoclave
        {
            get { return this._isAutoclave; }
            set
            {
                // For example, assigning a second autoclave after a first one leaves the value
                // true, so no event is raised.
                if (value == this._isAutoclave)
                    return;
                this._isAutoclave = value;
                this.OnPropertyChanged(nameof(IsAutoclave));
            }

        }



        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The field starts false until an assignment to Device computes it.
        /// </summary>
        private bool _isAutoclave;



    }
}
