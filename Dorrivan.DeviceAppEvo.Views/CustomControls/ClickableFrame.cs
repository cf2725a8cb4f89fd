/*
 * The platform side calls OnClick and OnLongPress, which raise Click and LongPress only while the
 * matching flag is set. Each property is stored in a bindable property, so it can be bound or
 * styled in XAML.
 */
using System;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.CustomControls
{
    /// <summary>
    /// A frame that reports clicks and, if IsLongPressable, long presses; the platform calls OnClick
    /// and OnLongPress. ShadowRadius is the shadow's elevation.
    /// </summary>
    public class ClickableFrame : Frame
    {
        /// <summary>
        /// The defaults are no shadow, clickable, not long-pressable, and with touch feedback.
        /// </summary>
        public static readonly BindableProperty ShadowRadiusProperty = BindableProperty.Create(nameof(ShadowRadius), typeof(double), typeof(ClickableFrame), 0d);
        public static readonly BindableProperty IsClickableProperty = BindableProperty.Create(nameof(IsClickable), typeof(bool), typeof(ClickableFrame), true);
        public static readonly BindableProperty IsLongPressableProperty = BindableProperty.Create(nameof(IsLongPressable), typeof(bool), typeof(ClickableFrame), false);
        public static readonly BindableProperty AnimatedProperty = BindableProperty.Create(nameof(Animated), typeof(bool), typeof(ClickableFrame), true);

        public event EventHandler Click;

        public event EventHandler LongPress;

        public double ShadowRadius
        {
            get { return (double)GetValue(ShadowRadiusProperty); }
            set { SetValue(ShadowRadiusProperty, value); }
        }

        public bool IsClickable
        {
            get { return (bool)GetValue(IsClickableProperty); }
            set { SetValue(IsClickableProperty, value); }
        }

        public bool IsLongPressable
        {
            get { return (bool)GetValue(IsLongPressableProperty); }
            set { SetValue(IsLongPressableProperty, value); }
        }

        /// <summary>
        /// Whether the platform shows its touch feedback on a click.
        /// </summary>
        public bool Animated
        {
            get { return (bool)GetValue(AnimatedProperty); }
            set { SetValue(AnimatedProperty, value); }
        }

        /// <summary>
        /// While IsClickable is false, a click from the platform is swallowed and Click is not
        /// raised.
        /// </summary>
        public void OnClick()
        {
            if (IsClickable)
            {
                Click?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Off by default, so LongPress is raised only after IsLongPressable has been set to true.
        /// </summary>
        public void OnLongPress()
        {
            if (IsLongPressable)
            {
                LongPress?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
