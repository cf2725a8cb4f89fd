/*
 * Lays out a label and a switch side by side in one cell. Each inner view is bound to the cell's
 * own Text or IsToggled property, so a binding set on the cell reaches the view inside it.
 */
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.CustomControls
{
    /// <summary>
    /// A cell with a text and a switch; IsToggled binds two-way by default, like Switch.IsToggled.
    /// </summary>
    public class CustomSwitchCell : ViewCell
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(CustomSwitchCell), null);
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(CustomSwitchCell), false, BindingMode.TwoWay);

        public CustomSwitchCell()
        {
            var label = new Label { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.FillAndExpand };
            label.SetDynamicResource(VisualElement.StyleProperty, "CustomSwitchCellLabelStyle");
            // With its source set to this, the binding reads the cell's own Text and ignores the
            // cell's BindingContext, which a list sets to the row's item.
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));

            var toggle = new Switch { VerticalOptions = LayoutOptions.Center };
            // When the user flips the switch, the new value is written back into IsToggled.
            // Because IsToggled is also two-way by default, the value then passes on to whatever
            // IsToggled is bound to.
            toggle.SetBinding(Switch.IsToggledProperty, new Binding(nameof(IsToggled), BindingMode.TwoWay, source: this));

            View = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(16, 0), Children = { label, toggle } };
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsToggled
        {
            get { return (bool)GetValue(IsToggledProperty); }
            set { SetValue(IsToggledProperty, value); }
        }
    }
}
