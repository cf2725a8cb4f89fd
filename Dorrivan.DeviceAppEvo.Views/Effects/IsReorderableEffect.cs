using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Effects
{
    internal class IsReorderableEffect : RoutingEffect
    {
        /// <summary>
        /// The resolved name is "Dorrivan.FX.IsReorderableEffect"; the platform effect lets the user
        /// drag the list's rows while Sorting.IsReorderable is true.
        /// </summary>
        public IsReorderableEffect() : base($"Dorrivan.FX.{nameof(IsReorderableEffect)}")
        {
        }
    }
}
