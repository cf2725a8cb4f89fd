using System;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Support.Extensions
{
    public static class LayoutExtensions
    {
        /// <summary>
        /// The width left for the layout's children once its left and right padding are taken off;
        /// never less than 0, also before the layout has its size (Width -1) or while it is
        /// narrower than its padding, since callers build column widths from it.
        /// </summary>
        public static double GetHorizontalContentSpace(this Layout layout)
        {
            return Math.Max(0, layout.Width - layout.Padding.Left - layout.Padding.Right);
        }
    }
}
