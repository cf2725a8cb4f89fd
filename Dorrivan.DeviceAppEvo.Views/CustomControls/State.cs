/*
 * Two-valued state; Default is zero, so an unset field reads Default.
 */
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.CustomControls
{
    public enum State
    {
        Default,
        Special
    }
}
