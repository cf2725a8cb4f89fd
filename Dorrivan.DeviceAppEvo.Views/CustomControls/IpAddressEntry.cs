using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.CustomControls
{
    /// <summary>
    /// An entry for an IPv4 address. IsValid follows the text on every change and binds two-way by
    /// default, so a view model can read whether the address can be used.
    /// </summary>
    public class IpAddressEntry : CustomEntry
    {
        public static readonly BindableProperty IsValidProperty = BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(IpAddressEntry), false, BindingMode.TwoWay);

        private readonly IpAddressValidator _ipAddressValidator = new IpAddressValidator();

        public IpAddressEntry()
        {
            Keyboard = Keyboard.Numeric;
            TextChanged += (sender, e) => IsValid = _ipAddressValidator.IsValidIpAddress(e.NewTextValue);
        }

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            set { SetValue(IsValidProperty, value); }
        }
    }
}
