using System;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Support.Extensions
{
    public static class ThicknessExtensions
    {
        /// <summary>
        /// Takes the larger value on each side, so a base padding stays at least as it is while
        /// larger insets still win, e.g. (8,8,8,8) merged with (0,20,0,34) gives (8,20,8,34).
        /// </summary>
        public static Thickness Merge(this Thickness thickness, Thickness other)
        {
            return new Thickness(
                Math.Max(thickness.Left, other.Left),
                Math.Max(thickness.Top, other.Top),
                Math.Max(thickness.Right, other.Right),
                Math.Max(thickness.Bottom, other.Bottom));
        }
    }
}
