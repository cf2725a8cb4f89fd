/*
 * Holds the live figures of a running device program for binding in a view: temperature, pressure,
 * program and step names, remaining time and an autoclave flag. Assigning a different Device
 * object refreshes them in two groups. Process parameters are copied whenever a device is set and
 * zeroed otherwise. Program status is copied only when the device reports remaining time, duration
 * and progress, and is reset otherwise. Each property raises PropertyChanged only when its value
 * changes, and Device itself is announced last.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Dorrivan.DeviceAppEvo.Core;

namespace Dorrivan.DeviceAppEvo.Views.ProgramStatus.ProgramStatusRunning
{
    internal class ProgramStatusRunningViewViewModel : INotifyPropertyChanged, IDeviceStatusViewModel
    {
        private bool _isAutoclave;
        private Device _device;
        private float _pressureInBar;
        private string _programName;
        private string _remainingTime;
        private float _temperatureInDegreeCelsius;
        private string _programStepName;

        /// <summary>
        /// False only when no device is assigned; decides between copying and zeroing temperature
        /// and pressure.
        /// </summary>
        public bool CanSetProcessParameters => _device != null;
        public Device Device
        {
            get => _device;
            set
            {
                // Identity, not equality, is checked, so assigning a different object with equal
                // contents still refreshes every derived value.
                if (ReferenceEquals(value, _device))
                {
                    return;
                }
        
                _device = value;
        
                UpdateProcessParameters();
                UpdateProgramStatus();
                // Evaluated for the new value, which is null when the device is cleared, after
                // both update groups have run.
                IsAutoclave = Device.IsAutoclave(value);
        
                OnPropertyChanged();
            }
        }

        public float PressureInBar
        {
            get => _pressureInBar;
            set
            {
                // float.Equals treats two NaN values as equal, unlike ==, so a repeated NaN
                // reading raises no further notification.
                if (value.Equals(_pressureInBar))
                {
                    return;
                }
                
                _pressureInBar = value;
                OnPropertyChanged();
            }
        }

        public string ProgramName
        {
            get => _programName;
            set
            {
                if (value == _programName)
                {
                    return;
                }
                
                _programName = value;
                OnPropertyChanged();
            }
        }

        public string RemainingTime
        {
            get => _remainingTime;
            set
            {
                // Equals is called on the incoming value, so this setter expects a non-null
                // string; the update methods pass either the device's remaining time or "0".
                if (value.Equals(_remainingTime))
                {
                    return;
                }
                
                _remainingTime = value;
                OnPropertyChanged();
            }
        }

        public float TemperatureInDegreeCelsius
        {
            get => _temperatureInDegreeCelsius;
            set
            {
                if (value.Equals(_temperatureInDegreeCelsius))
                {
                    return;
                }
                
                _temperatureInDegreeCelsius = value;
                OnPropertyChanged();
            }
        }

        public string ProgramStepName
        {
            get
            {
                return _programStepName;
            }
            set
            {
                // Null is ignored, so a device without a step name leaves the previous one
                // showing; ResetProgramStatus does not clear it either.
                if (value == null || value.Equals(_programStepName))
                {
                    return;
                }

                _programStepName = value;
                OnPropertyChanged();
            }
        }

        public bool IsAutoclave
        {
            get => _isAutoclave;
            set {
                if(value == _isAutoclave)
                {
                    return;
                }

                _isAutoclave = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// All three of remaining time, duration and progress must be non-null; a missing device
        /// also yields false through the null-conditional checks.
        /// </summary>
        private bool CanSetProgramStatus => _device?.ProgramRemaining != null && 
                                            _device?.ProgramDuration     != null &&
                                            _device?.ProgramProgress     != null;

        

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged
        
        #region Private Methods
        
        private void UpdateProcessParameters()
        {
            // Example: assigning null sets temperature and pressure to 0, which raises
            // notifications only if they were non-zero before.
            if (CanSetProcessParameters)
            {
                SetProcessParameters();
            }
            else
            {
                ResetProcessParameters();
            }
        }
        
        private void SetProcessParameters()
        {
            TemperatureInDegreeCelsius = _device.TemperatureInDegreeCelsius;
            PressureInBar              = _device.PressureInBar;
        }
        
        private void ResetProcessParameters()
        {
            TemperatureInDegreeCelsius = 0;
            PressureInBar              = 0;
        }
        
        private void UpdateProgramStatus()
        {
            if (CanSetProgramStatus)
            {
                SetProgramStatus();
            }
            else
            {
                ResetProgramStatus();
            }
        }
        
        private void SetProgramStatus()
        {
            ProgramName       = _device.ProgramName;
            ProgramStepName = _device.ProgramStepName;
            RemainingTime     = _device.GetRemainingTime();
        }
        
        private void ResetProgramStatus()
        {
            // Remaining time becomes the text "0" and the program name null, while the step name
            // keeps its last value.
            RemainingTime = "0";
            ProgramName   = null;
        }
        
        #endregion Private Methods
    }
}
