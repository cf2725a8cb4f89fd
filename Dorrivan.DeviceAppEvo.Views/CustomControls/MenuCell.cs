using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.CustomControls
{
    /// <summary>
    /// A text cell of a settings table. A cell that is not Enabled is shown greyed and ignores taps;
    /// DisclosureIndicator shows an arrow that hints at a further page.
    /// </summary>
    public class MenuCell : TextCell
    {
        public static readonly BindableProperty EnabledProperty = BindableProperty.Create(nameof(Enabled), typeof(bool), typeof(MenuCell), true, propertyChanged: OnEnabledChanged);
        public static readonly BindableProperty DisclosureIndicatorProperty = BindableProperty.Create(nameof(DisclosureIndicator), typeof(bool), typeof(MenuCell), false);

        public bool Enabled
        {
            get { return (bool)GetValue(EnabledProperty); }
            set { SetValue(EnabledProperty, value); }
        }

        public bool DisclosureIndicator
        {
            get { return (bool)GetValue(DisclosureIndicatorProperty); }
            set { SetValue(DisclosureIndicatorProperty, value); }
        }

        private static void OnEnabledChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((MenuCell)bindable).IsEnabled = (bool)newValue;
        }
    }
}
