using Dorrivan.Libs.AnimatedProgress.SkiaSharp;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.CustomControls.EvolutionProgressAnimation
{
    /// <summary>
    /// The animated progress ring in the app's colours: the ring and its dots in ForegroundColor on
    /// the view's BackgroundColor. While RunAnimation is true the dots move.
    /// </summary>
    public class EvolutionProgressAnimationView : ContentView
    {
        public static readonly BindableProperty RunAnimationProperty = BindableProperty.Create(nameof(RunAnimation), typeof(bool), typeof(EvolutionProgressAnimationView), true,
            propertyChanged: (bindable, oldValue, newValue) => ((EvolutionProgressAnimationView)bindable)._animation.RunAnimation = (bool)newValue);
        public static readonly BindableProperty ForegroundColorProperty = BindableProperty.Create(nameof(ForegroundColor), typeof(Color), typeof(EvolutionProgressAnimationView), Color.White,
            propertyChanged: (bindable, oldValue, newValue) => ((EvolutionProgressAnimationView)bindable)._animation.ForegroundColor = (Color)newValue);

        private readonly ColoredProgressView _animation = new ColoredProgressView { BackgroundColor = Color.Transparent };

        public EvolutionProgressAnimationView()
        {
            Content = _animation;
        }

        public bool RunAnimation
        {
            get { return (bool)GetValue(RunAnimationProperty); }
            set { SetValue(RunAnimationProperty, value); }
        }

        public Color ForegroundColor
        {
            get { return (Color)GetValue(ForegroundColorProperty); }
            set { SetValue(ForegroundColorProperty, value); }
        }

        /// <summary>
        /// The progress view draws white figures and a shaded ring on its transparent background;
        /// they are drawn into a layer that multiplies them with ForegroundColor, so white becomes
        /// ForegroundColor and the ring a darker shade of it.
        /// </summary>
        private class ColoredProgressView : AnimatedProgressView
        {
            public Color ForegroundColor { get; set; } = Color.White;

            protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
            {
                using (var paint = new SKPaint { ColorFilter = SKColorFilter.CreateBlendMode(ForegroundColor.ToSKColor(), SKBlendMode.Modulate) })
                {
                    e.Surface.Canvas.SaveLayer(paint);
                    base.OnPaintSurface(e);
                    e.Surface.Canvas.Restore();
                }
            }
        }
    }
}
