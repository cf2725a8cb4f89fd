/*
 * Extends a label with a bindable click command and its parameter, which OnClick runs when the
 * platform reports a tap. An Underline switch maps onto the label's TextDecorations.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.CustomControls
{
    /// <summary>
    /// A label that acts as a link: a click, which the platform reports through OnClick, runs
    /// ClickCommand with ClickCommandParameter.
    /// </summary>
    public class LinkLabel : Label
    {
        public static readonly BindableProperty ClickCommandProperty = BindableProperty.Create(nameof(ClickCommand), typeof(ICommand), typeof(LinkLabel), null);
        public static readonly BindableProperty ClickCommandParameterProperty = BindableProperty.Create(nameof(ClickCommandParameter), typeof(object), typeof(LinkLabel), null);
        /// <summary>
        /// The propertyChanged callback fires only when the value changes, so with the default of
        /// false, TextDecorations is left untouched until Underline first changes.
        /// </summary>
        public static readonly BindableProperty UnderlineProperty = BindableProperty.Create(nameof(Underline), typeof(bool), typeof(LinkLabel), false, propertyChanged: OnUnderlineChanged);

        public ICommand ClickCommand
        {
            get { return (ICommand)GetValue(ClickCommandProperty); }
            set { SetValue(ClickCommandProperty, value); }
        }

        public object ClickCommandParameter
        {
            get { return GetValue(ClickCommandParameterProperty); }
            set { SetValue(ClickCommandParameterProperty, value); }
        }

        public bool Underline
        {
            get { return (bool)GetValue(UnderlineProperty); }
            set { SetValue(UnderlineProperty, value); }
        }

        /// <summary>
        /// A command that cannot run now is not run.
        /// </summary>
        public void OnClick()
        {
            // The null-conditional makes a missing command count as not runnable. When
            // ClickCommand is null, null compared with true is false, so the label ignores clicks.
            if (ClickCommand?.CanExecute(ClickCommandParameter) == true)
            {
                ClickCommand.Execute(ClickCommandParameter);
            }
        }

        /// <summary>
        /// Overwrites TextDecorations as a whole, so a strikethrough set on the label is dropped
        /// whenever Underline changes.
        /// </summary>
        private static void OnUnderlineChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((LinkLabel)bindable).TextDecorations = (bool)newValue ? TextDecorations.Underline : TextDecorations.None;
        }
    }
}
