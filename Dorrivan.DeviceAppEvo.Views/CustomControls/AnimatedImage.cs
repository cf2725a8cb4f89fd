/*
 * Image that animates a source change when AnimatedSource is set: it scales to zero or turns
 * edge-on, swaps Source, then animates back. A view with no positive width swaps at once without
 * animating. Duration applies to each half of the transition, and Scale is the default animation.
 */
using System;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.CustomControls
{
    internal class AnimatedImage : Image
    {
        public static readonly BindableProperty AnimatedSourceProperty =
            BindableProperty.Create(nameof(AnimatedSource), typeof(string), typeof(AnimatedImage));

        public static readonly BindableProperty DurationProperty =
            BindableProperty.Create(nameof(Duration), typeof(uint), typeof(AnimatedImage), (uint) 500);

        public static readonly BindableProperty AnimationProperty = BindableProperty.Create(nameof(Animation),
            typeof(AnimatedImageAnimations), typeof(AnimatedImage), AnimatedImageAnimations.Scale);


        public string AnimatedSource
        {
            get => (string) GetValue(AnimatedSourceProperty);
            set => SetValue(AnimatedSourceProperty, value);
        }

        public uint Duration
        {
            get => (uint) GetValue(DurationProperty);
            set => SetValue(DurationProperty, value);
        }

        public AnimatedImageAnimations Animation
        {
            get => (AnimatedImageAnimations) GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(AnimatedSource)) ChangeSourceAnimated();
        }

        private void ChangeSourceAnimated()
        {
            // With no positive width there is nothing visible to animate, so only the source is
            // set.
            if (!HasValidWidth())
            {
                ChangeSource();

                return;
            }

            switch (Animation)
            {
                case AnimatedImageAnimations.Scale:
                    ChangeSourceWithScaling();
                    break;
                case AnimatedImageAnimations.Rotate:
                    ChangeSourceWithRotation();
                    break;
                default:
                    // Any enum value other than Scale and Rotate throws here.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// async void, so the property setter returns before the animation ends; another
        /// AnimatedSource change starts a second sequence alongside this one.
        /// </summary>
        private async void ChangeSourceWithScaling()
        {
            await this.ScaleTo(0, Duration, Easing.CubicOut);

            ChangeSource();

            await this.ScaleTo(1, Duration, Easing.CubicIn);
        }

        private async void ChangeSourceWithRotation()
        {
            // At 90 degrees about the Y axis the image is edge-on, which hides the swap before it
            // turns back to 0.
            await this.RotateYTo(90, Duration);

            ChangeSource();

            await this.RotateYTo(0, Duration);
        }

        private bool HasValidWidth()
        {
            return Width > 0;
        }

        private void ChangeSource()
        {
            // The swap is queued on the UI thread, and the string becomes an ImageSource through
            // the implicit conversion.
            Device.BeginInvokeOnMainThread(() => { Source = AnimatedSource; });
        }
    }
}
