using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.CustomControls
{
    /// <summary>
    /// A view cell that reports clicks and long presses; the platform renderer calls OnClick and
    /// OnLongPress. A click also runs ClickCommand with CommandParameter.
    /// </summary>
    public class ClickableViewCell : ViewCell
    {
        public static readonly BindableProperty ClickCommandProperty = BindableProperty.Create(nameof(ClickCommand), typeof(ICommand), typeof(ClickableViewCell), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(ClickableViewCell), null);
        public static readonly BindableProperty BindableAutomationIdProperty = BindableProperty.Create(nameof(BindableAutomationId), typeof(string), typeof(ClickableViewCell), null);

        public event EventHandler Clicked;

        public event EventHandler LongPressed;

        public ICommand ClickCommand
        {
            get { return (ICommand)GetValue(ClickCommandProperty); }
            set { SetValue(ClickCommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// The automation id the platform gives the native cell; bindable, unlike AutomationId.
        /// </summary>
        public string BindableAutomationId
        {
            get { return (string)GetValue(BindableAutomationIdProperty); }
            set { SetValue(BindableAutomationIdProperty, value); }
        }

        public void OnClick()
        {
            Clicked?.Invoke(this, EventArgs.Empty);

            if (ClickCommand?.CanExecute(CommandParameter) == true)
            {
                ClickCommand.Execute(CommandParameter);
            }
        }

        public void OnLongPress()
        {
            LongPressed?.Invoke(this, EventArgs.Empty);
        }
    }
}
