/*
 * Menu cell whose TextColor follows State: State.Default gives DefaultStateColor and any other
 * state gives SpecialStateColor. All three bindable properties share one change callback, so
 * changing any of them recomputes the color. For example, with State set to a non-default value
 * and SpecialStateColor red, TextColor becomes red. TextColor is only written after one of these
 * properties changes.
 */
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.CustomControls
{
    public class StatefulMenuCell : MenuCell
    {
        public static readonly BindableProperty StateProperty =
          BindableProperty.Create(nameof(State), typeof(State), typeof(StatefulMenuCell), State.Default, BindingMode.OneWay, propertyChanged: OnPropertyChanged);

        public static readonly BindableProperty DefaultStateColorProperty =
          BindableProperty.Create(nameof(DefaultStateColor), typeof(Color), typeof(StatefulMenuCell), default(Color), BindingMode.OneWay, propertyChanged: OnPropertyChanged);

        public static readonly BindableProperty SpecialStateColorProperty =
          BindableProperty.Create(nameof(SpecialStateColor), typeof(Color), typeof(StatefulMenuCell), default(Color), BindingMode.OneWay, propertyChanged: OnPropertyChanged);

        public Color SpecialStateColor
        {
            get => (Color)GetValue(SpecialStateColorProperty);
            set => SetValue(SpecialStateColorProperty, value);
        }

        public Color DefaultStateColor
        {
            get => (Color)GetValue(DefaultStateColorProperty);
            set => SetValue(DefaultStateColorProperty, value);
        }

        public State State
        {
            get => (State)GetValue(StateProperty);
            set => SetValue(StateProperty, value);
        }

        /// <summary>
        /// Old and new values are ignored because UpdateTextColor reads the current values of all
        /// three properties.
        /// </summary>
        private static void OnPropertyChanged(BindableObject bindableObject, object __, object ___)
        {
            if (bindableObject is StatefulMenuCell statefulMenuCell)
            {
                statefulMenuCell.UpdateTextColor();
            }
        }

        private void UpdateTextColor()
        {
            TextColor = State == State.Default ? DefaultStateColor : SpecialStateColor;
        }
    }
}
