/*
 * Makes LinkLabel elements tappable, with a ripple foreground on the native text view. Taps are
 * forwarded to the element's OnClick, and the text is underlined according to the element's
 * Underline value. Ripple and click wiring are redone on every element change. Underline is
 * applied only when there was no old element, so a recycled renderer keeps its existing paint
 * flags.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using Dorrivan.DeviceAppEvo.Droid.CustomRenderers;
using Dorrivan.DeviceAppEvo.Views.CustomControls;
using TextAlignment = Android.Views.TextAlignment;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Dorrivan.DeviceAppEvo.Droid.CustomRenderers
{
    public class LinkLabelRenderer : LabelRenderer
    {
        public LinkLabelRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// The ripple is read from the native TextView's foreground, while Clickable and Click
        /// below are set on the renderer view itself.
        /// </summary>
        public RippleDrawable Ripple => Control.Foreground as RippleDrawable;

        private LinkLabel ElementAsLinkLabel => Element as LinkLabel ;

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            Control.Foreground = DrawableHelper.CreateRippleDrawable(Context);

            // The ripple starts hidden so nothing shows until the view is touched.
            Ripple.SetVisible(false, true);
            Clickable = true;
            // The handler is removed before it is added on every element change, so a recycled renderer
            // raises click only once.
            Click -= LinkLabelRenderer_OnClick;
            Click += LinkLabelRenderer_OnClick;
            // Bounds are taken from the renderer's current position values at the time of the
            // element change.
            Ripple.SetBounds(Left, Top, Right, Bottom);

            // do not do the setup for underline when there already was an old element,
            // i.e. a recycle is going on.
            if (e.OldElement == null)
            {
                var underlined = GetUnderlinePropertyValue(e);
                SetUnderline(underlined);
            }
        }

        private void LinkLabelRenderer_OnClick(object sender, EventArgs e)
        {
            ElementAsLinkLabel.OnClick();
        }

        private bool GetUnderlinePropertyValue(ElementChangedEventArgs<Label> e)
        {
            // Gives false when the new element is null or not a LinkLabel, which makes
            // SetUnderline clear the flag.
            return (e.NewElement as LinkLabel)?.Underline ?? default(bool);
        }

        private void SetUnderline(bool underlined)
        {
            try
            {
                var textView = Control;

                if (underlined)
                {
                    // The bitwise OR sets only the underline bit and keeps other paint flags such
                    // as anti-aliasing.
                    textView.PaintFlags |= PaintFlags.UnderlineText;
                }
                else
                {
                    // The bitwise AND with the complement clears only the underline bit; if the
                    // bit is already clear, the flags stay the same.
                    textView.PaintFlags &= ~PaintFlags.UnderlineText;
                }
            }
            catch (Exception ex)
            {
               
            }
        }
    }
}
