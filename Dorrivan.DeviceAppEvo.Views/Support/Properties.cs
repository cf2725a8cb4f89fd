/*
 * The attached BindableAutomationId property has a static getter and setter. Its change callback
 * adds an AutomationIdEffect to an Element the first time the value changes. Bindables that are
 * not Elements get no effect.
 */
using System.Linq;
using Dorrivan.DeviceAppEvo.Views.Effects;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Support
{
    /// <summary>
    /// BindableAutomationId can be bound on any element; the platform's AutomationIdEffect, added on
    /// the first value, hands it to the native view.
    /// </summary>
    public static class Properties
    {
        public static readonly BindableProperty BindableAutomationIdProperty =
            BindableProperty.CreateAttached("BindableAutomationId", typeof(string), typeof(Properties), null, propertyChanged: OnBindableAutomationIdChanged);

        public static string GetBindableAutomationId(BindableObject view)
        {
            return (string)view.GetValue(BindableAutomationIdProperty);
        }

        public static void SetBindableAutomationId(BindableObject view, string value)
        {
            view.SetValue(BindableAutomationIdProperty, value);
        }

        /// <summary>
        /// Xamarin.Forms calls this only when the value really changes, so setting the default null
        /// adds no effect.
        /// </summary>
        private static void OnBindableAutomationIdChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The check keeps it to one effect per element: setting "a" and then "b" adds the
            // effect only once.
            if (bindable is Element element && !element.Effects.OfType<AutomationIdEffect>().Any())
            {
                element.Effects.Add(new AutomationIdEffect());
            }
        }
    }
}
