/*
 * A Xamarin.Forms content view for a device that is not connected, with a two-way bindable
 * ContentInsets thickness, plus a view model that turns the assigned device into an image string.
 * The view model looks the image up by the device's type shorthand in an injected config
 * dictionary. Assigning Device raises a change notification for DeviceImage so that bound UI reads
 * it again.
 */
namespace Dorrivan.DeviceAppEvo.Views.ProgramStatus.DeviceStatusNotConnected
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using Dorrivan.DeviceAppEvo.Core;
    using Dorrivan.DeviceAppEvo.Views.ProgramStatus.ProgramStatusRunning;
    using Dorrivan.Libs.App.Configuration.Contracts;
    using Xamarin.Forms;
    using Device = Dorrivan.DeviceAppEvo.Core.Device;

    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceStatusNotConnectedView : ContentView
    {

        public DeviceStatusNotConnectedView()
        {
            // Loads the compiled XAML, so elements declared there exist only after this call.
            InitializeComponent();
        }

        public Thickness ContentInsets
        {
            get { return (Thickness)this.GetValue(ContentInsetsProperty); }
            set { this.SetValue(ContentInsetsProperty, value); }
        }

        /// <summary>
        /// The default is a zero Thickness, and TwoWay lets a change on the target flow back to the
        /// bound source.
        /// </summary>
        public static readonly BindableProperty ContentInsetsProperty = BindableProperty.Create("ContentInsets", typeof(Thickness), typeof(DeviceStatusNotConnectedView), default(Thickness), BindingMode.TwoWay);
    }

    public class DeviceStatusNotConnectedViewViewModel : INotifyPropertyChanged, IDeviceStatusViewModel
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private readonly IConfigDictionary<string> _deviceImages;

        public DeviceStatusNotConnectedViewViewModel(IConfigDictionary<string> deviceImages)
        {
            _deviceImages = deviceImages;
        }

        private Device _device;

        public Device Device
        {
            get { return _device; }
            set
            {
                _device = value;
                // DeviceImage is derived from Device, so that is the name announced here; no
                // notification is raised under the name Device.
                this.OnPropertyChanged(nameof(DeviceImage));
            }
        }

        /// <summary>
        /// With no device this gives an empty string, otherwise the TypeShorthand is used as the
        /// dictionary key.
        /// </summary>
        public string DeviceImage => this.Device == null ? string.Empty : this._deviceImages[this.Device.TypeShorthand];

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The null-conditional call skips raising when nothing is subscribed.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
