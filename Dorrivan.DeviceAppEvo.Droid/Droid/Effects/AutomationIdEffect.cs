/*
 * Copies the bindable automation id of the attached Xamarin.Forms element into the native Android
 * control's ContentDescription, and resets it to an empty string on detach.
 */
using System;
using Dorrivan.DeviceAppEvo.Views.Support;
using Xamarin.Forms.Platform.Android;

namespace Dorrivan.DeviceAppEvo.Droid.Effects
{
    internal class AutomationIdEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            // Any exception raised while reading or assigning the id is caught and ignored.
            try
            {
                var accessId = Properties.GetBindableAutomationId(this.Element);
                this.Control.ContentDescription = accessId;
            }
            catch (Exception ex)
            {
            }
        }

        protected override void OnDetached()
        {
            try
            {
                this.Control.ContentDescription = string.Empty;
            }
            catch (Exception ex)
            {
            }
        }
    }
}
