/*
 * Draws a pill-shaped background behind labels that are Badge controls and leaves every other
 * label untouched. A single GradientDrawable is created lazily, installed once as the view
 * background, and then reused. That drawable is recoloured from the element's BackgroundColor and
 * given a corner radius of half the element height. The work runs when the element changes and
 * again whenever Height or BackgroundColor change, and each run goes through the Badge type check
 * first.
 */
using System;
using System.ComponentModel;
using Android.Graphics.Drawables;
using Android.Util;
using Dorrivan.DeviceAppEvo.Droid.CustomRenderers;
using Dorrivan.DeviceAppEvo.Views.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Dorrivan.DeviceAppEvo.Droid.CustomRenderers
{
    public class BadgeRenderer : LabelRenderer
    {
        /// <summary>
        /// Created on the first update and kept for the renderer's lifetime, so later updates
        /// change this one drawable instead of building a new one.
        /// </summary>
        private GradientDrawable _roundedCornersBackground;

        public BadgeRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            HasBadgeElement(UpdateElementBackground);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Height is watched because the corner radius depends on it; without this, the radius
            // would stay at whatever was computed before layout.
            HasPropertyChanged(e.PropertyName, Badge.HeightProperty.PropertyName, () => HasBadgeElement(UpdateElementBackground));
            HasPropertyChanged(e.PropertyName, Badge.BackgroundColorProperty.PropertyName, () => HasBadgeElement(UpdateElementBackground));
        }

        private void HasPropertyChanged(string actualPropertyName, string expectedPropertyName, System.Action onPropertyChanged)
        {
            if (expectedPropertyName == actualPropertyName)
            {
                onPropertyChanged();
            }
        }

        private void HasBadgeElement(System.Action onHasBadge)
        {
            if (Element is Badge)
            {
                onHasBadge();
            }
        }

        private void UpdateElementBackground()
        {
            // Colour is set before the radius, but both act on the same drawable, so their order
            // does not change the result.
            var background = InitBackground();

            SetBackgroundColor(background);
            SetCornerRadius(background);
        }

        private GradientDrawable InitBackground()
        {
            // The null check makes creation and SetBackground run once per renderer; later calls
            // only return the cached drawable.
            if (_roundedCornersBackground == null)
            {
                _roundedCornersBackground = new GradientDrawable();
                _roundedCornersBackground.SetShape(ShapeType.Rectangle);

                //necessary call to pass a valid background e.g. calling setColors or setStroke on it
                this.SetBackground(_roundedCornersBackground);
            }

            return _roundedCornersBackground;
        }

        private void SetCornerRadius(GradientDrawable background)
        {
            // Half the height in dp is converted to pixels, which gives fully round ends. For
            // example, a Height of 20 gives 10 dp, which becomes 20 px at density 2.0.
            background.SetCornerRadius(DpToPixels(Convert.ToSingle(Element.Height / 2)));
        }

        private void SetBackgroundColor(GradientDrawable background)
        {
            // The stroke is 4 pixels wide and uses the fill colour, so it widens the filled shape
            // without showing a separate outline colour.
            background.SetStroke(4, Element.BackgroundColor.ToAndroid());
            background.SetColor(Element.BackgroundColor.ToAndroid());
        }

        private float DpToPixels(float valueInDp)
        {
            var displayMetrics = Context.Resources.DisplayMetrics;
            // Dip units are multiplied by the display density taken from the current context's
            // metrics.
            return TypedValue.ApplyDimension(ComplexUnitType.Dip, valueInDp, displayMetrics);
        }
    }
}
