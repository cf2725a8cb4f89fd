/*
 * Builds the theme's selectable-item background drawable, which renderers use as a touch-feedback
 * foreground.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Widget;
using System;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Droid.CustomRenderers
{
    public static class DrawableHelper
    {
        /*
         * Creates a drawable which implements a ripple effect on touch. 
         */
        public static Drawable CreateRippleDrawable(Context context)
        {
            var outValue = new TypedValue();
            // Passing true for resolveRefs makes ResourceId point at the final drawable resource
            // rather than an attribute reference.
            context.Theme.ResolveAttribute(Android.Resource.Attribute.SelectableItemBackground, outValue, true);

            return context.Resources.GetDrawable(outValue.ResourceId, context.Theme);
        }
    }
}
