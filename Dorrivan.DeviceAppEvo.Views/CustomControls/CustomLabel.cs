/*
 * A Label adding a bindable string BindableAutomationId and a LineSpacing number; neither is read
 * within this class.
 */
using System;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.CustomControls
{

    public class CustomLabel : Label
    {
        public static readonly BindableProperty BindableAutomationIdProperty = BindableProperty.Create(nameof(BindableAutomationId), typeof(string), typeof(CustomLabel));

        public String BindableAutomationId
        {
            get { return (string)GetValue(BindableAutomationIdProperty); }
            set { SetValue(BindableAutomationIdProperty, value); }
        }
        /// <summary>
        /// This is a plain auto-property, not bindable, so bindings and style setters cannot target
        /// it.
        /// </summary>
        public double LineSpacing { get; set; }
    }
}
