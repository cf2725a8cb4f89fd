using System;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.CustomControls
{
    /// <summary>
    /// Scales its content around the centre so that the content's natural size fits the box, e.g. a
    /// large text in a small ring.
    /// </summary>
    public class ViewBox : ContentView
    {
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (Content == null || width <= 0 || height <= 0)
            {
                return;
            }

            var naturalSize = Content.Measure(double.PositiveInfinity, double.PositiveInfinity).Request;
            if (naturalSize.Width > 0 && naturalSize.Height > 0)
            {
                Content.Scale = Math.Min(width / naturalSize.Width, height / naturalSize.Height);
            }
        }
    }
}
