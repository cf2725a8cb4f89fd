/*
 * Turns a ClickableFrame into a touchable native frame. It sets a themed ripple as the foreground,
 * applies elevation from ShadowRadius, and wires touch and long-click handlers that call back into
 * the element. Tap handling is done by reading raw touch events rather than the native click
 * event: press shows the ripple, cancel hides it, and release raises OnClick. Frames that are not
 * ClickableFrame get only the base renderer's behaviour.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Dorrivan.DeviceAppEvo.Droid;
using Dorrivan.DeviceAppEvo.Views.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;

namespace Dorrivan.DeviceAppEvo.Droid.CustomRenderers
{
    public class ClickableFrameRenderer : Xamarin.Forms.Platform.Android.AppCompat.FrameRenderer
    {
        public ClickableFrameRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// The cast yields null if the themed foreground drawable is not a RippleDrawable.
        /// </summary>
        public RippleDrawable Ripple => Foreground as RippleDrawable;

        private ClickableFrame ClickableFrame { get; set; }

        protected override void OnElementChanged(ElementChangedEventArgs<Frame> e)
        {
            // The cast gives null for a plain Frame, and the check after the base call then skips
            // all clickable setup.
            ClickableFrame = e.NewElement as ClickableFrame;

            base.OnElementChanged(e);

            if (ClickableFrame == null)
            {
                return;
            }

            MakeClickable();
            
            // Each element change installs a fresh drawable from the application context's theme.
            Foreground = DrawableHelper.CreateRippleDrawable(Android.App.Application.Context);
            
            SubscribeClickEvent();

            Elevation = (float)ClickableFrame.ShadowRadius;

        }

        private void MakeClickable()
        {
            // The flags are read once per element change from the element's IsClickable and
            // IsLongPressable values.
            Clickable = ClickableFrame.IsClickable;
            LongClickable = ClickableFrame.IsLongPressable;
        }

        private void OnClick()
        {
            ClickableFrame?.OnClick();
        }

        private void OnLongClick(object sender, LongClickEventArgs e)
        {
            ClickableFrame?.OnLongPress();
        }

        private void SubscribeClickEvent()
        {
            // Handlers from a previous element are removed first, so a reused renderer holds at
            // most one of each.
            Touch -= ClickableFrameRenderer_Touch;
            LongClick -= OnLongClick;

            // Touch is wired only for clickable frames, so a non-clickable frame never shows the
            // ripple or raises OnClick.
            if (ClickableFrame.IsClickable)
            {
                Touch += ClickableFrameRenderer_Touch;
            }

            if (ClickableFrame.IsLongPressable)
            {
                LongClick += OnLongClick;
            }
        }

        private void ClickableFrameRenderer_Touch(object sender, TouchEventArgs e)
        {

            if (e.Event.Action == MotionEventActions.Down)
            {
                Ripple.SetVisible(true, true);
                Pressed = true;
            }

            if (e.Event.Action == MotionEventActions.Cancel)
            {
                Ripple.SetVisible(false, true);
                Pressed = false;
            }

            // Up raises the click wherever the finger is lifted; only a Cancel action skips it.
            // The hotspot is moved to the lift point before the press is cleared.
            if (e.Event.Action == MotionEventActions.Up)
            {
                Ripple.SetHotspot(e.Event.GetX(), e.Event.GetY());
                Pressed = false;
                OnClick();
            }
        }
    }
}
