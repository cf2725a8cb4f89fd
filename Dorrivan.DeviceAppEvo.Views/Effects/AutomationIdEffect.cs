using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Effects
{
    internal class AutomationIdEffect : RoutingEffect
    {
        /// <summary>
        /// The resolved name is "Dorrivan.FX.AutomationIdEffect" and must match the name the
        /// platform effect is registered under.
        /// </summary>
        public AutomationIdEffect() : base($"Dorrivan.FX.{nameof(AutomationIdEffect)}")
        {
        }
    }
}
