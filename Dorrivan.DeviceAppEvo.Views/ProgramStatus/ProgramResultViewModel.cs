/*
 * Implements IDeviceStatusViewModel, so the program status page can hand it each device it shows.
 * Setting Device copies the program name, both batch counters and the temperature into properties
 * with private setters, so only that setter changes them. SetProperty notifies only the values
 * that actually differ from the ones already held.
 */
using Dorrivan.DeviceAppEvo.Views.ProgramStatus.ProgramStatusRunning;
using Prism.Mvvm;
using Device = Dorrivan.DeviceAppEvo.Core.Device;

namespace Dorrivan.DeviceAppEvo.Views.ProgramStatus
{
    /// <summary>
    /// The result of the last program, copied out of Device when it is assigned; the result views
    /// show the counters as text.
    /// </summary>
    public class ProgramResultViewModel : BindableBase, IDeviceStatusViewModel
    {
        /// <summary>
        /// Kept only for the getter; the displayed values are the copies made in the setter, not
        /// read through this reference.
        /// </summary>
        private Device _device;
        private string _programName;
        private string _batchesDay;
        private string _batchesTotal;
        private int _temperature;

        public Device Device
        {
            get => _device;
            set
            {
                // The value must not be null, because its members are read right after.
                _device = value;
                ProgramName = value.ProgramName;
                // The counters are turned into text here with the current culture.
                BatchesDay = value.BatchesDay.ToString();
                BatchesTotal = value.BatchesTotal.ToString();
                // The cast to int truncates toward zero, so a fractional reading such as 71.8
                // shows as 71.
                Temperature = (int)value.TemperatureInDegreeCelsius;
                // With no name given, the notification goes out for Device itself.
                RaisePropertyChanged();
            }
        }

        public string ProgramName
        {
            get => _programName;
            private set => SetProperty(ref _programName, value);
        }

        public string BatchesDay
        {
            get => _batchesDay;
            private set => SetProperty(ref _batchesDay, value);
        }

        public string BatchesTotal
        {
            get => _batchesTotal;
            private set => SetProperty(ref _batchesTotal, value);
        }

        public int Temperature
        {
            get => _temperature;
            private set => SetProperty(ref _temperature, value);
        }
    }
}
