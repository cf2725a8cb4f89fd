using Prism.Mvvm;
using Device = Dorrivan.DeviceAppEvo.Core.Device;

namespace Dorrivan.DeviceAppEvo.Views.DeviceAdd
{
    /// <summary>
    /// A device found or connected by the assistant and not saved yet; the designation writes
    /// through to the wrapped device, which is what gets saved.
    /// </summary>
    public class DeviceToAddViewModel : BindableBase
    {
        public DeviceToAddViewModel(Device device, string deviceImageSource)
        {
            Device = device;
            DeviceImageSource = deviceImageSource;
        }

        public Device Device { get; }

        public string DeviceImageSource { get; }

        public string Designation
        {
            get => Device.Designation;
            set
            {
                Device.Designation = value;
                RaisePropertyChanged();
            }
        }

        public string SerialNumber => Device.SerialNumber;

        public string IpAddress => Device.IpAddress;

        /// <summary>
        /// A copy with its own device, so edits on the copy leave this one as it is.
        /// </summary>
        public DeviceToAddViewModel Copy() => new DeviceToAddViewModel(Device.Copy(), DeviceImageSource);
    }
}
