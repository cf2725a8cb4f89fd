/*
 * Checks that the animated progress view paints its dot, its background, its ring and a quarter
 * progress arc at the expected pixels. A subclass passes the first painted frame out as a bitmap
 * through a TaskCompletionSource, and the test waits at most ten seconds for it. The animation
 * stays off while the dot and the 220 by 220 layout are set up, then runs only until that frame
 * arrives.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Dorrivan.Libs.AnimatedProgress.SkiaSharp;
using PhoneHost;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xunit;

namespace DeviceAppEvo.Tests.Platform
{
    [Collection(PhoneState.Name)]
    public class AnimatedProgressViewTests
    {
        private class PaintedView : AnimatedProgressView
        {
            public readonly TaskCompletionSource<SKBitmap> Painted = new TaskCompletionSource<SKBitmap>();

            protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
            {
                base.OnPaintSurface(e);
                // TrySetResult keeps the first frame and ignores later repaints, where SetResult
                // would throw once the task is complete.
                using (var image = e.Surface.Snapshot()) Painted.TrySetResult(SKBitmap.FromImage(image));
            }
        }

        [Fact]
        public async Task View_draws_the_progress_arc_over_its_ring_and_dots_at_their_diameter()
        {
            // The animation loop repaints on the UI thread, so the view needs a phone's.
            using var phone = Phone.Start(Directory.CreateTempSubdirectory().FullName, _ => new Application { MainPage = new ContentPage() });
            var view = new PaintedView { RunAnimation = false, BackgroundColor = Color.Black, Progress = 0.25 };
            await Task.Delay(200); // the loop the constructor started ends
            var dot = new SkiaDotFactory().CreateDot();
            dot.Position = new Dorrivan.Libs.AnimatedProgress.Point(0, 0);
            dot.Diameter = 0.4f;
            dot.Opacity = 255;
            view.AddDot(dot);
            view.Layout(new Rectangle(0, 0, 220, 220));

            view.RunAnimation = true;
            var bitmap = await view.Painted.Task.WaitAsync(TimeSpan.FromSeconds(10));
            view.RunAnimation = false;

            // 100 pixels a unit around (110, 110); the ring's stroke lies between 0.567 and 0.617.
            Assert.Equal(SKColors.White, bitmap.GetPixel(110 + 15, 110));
            // A diameter of 0.4 gives the dot a 20 pixel radius, so 15 pixels out lies inside it
            // and 30 pixels out is background short of the ring.
            Assert.Equal(SKColors.Black, bitmap.GetPixel(110 + 30, 110));
            Assert.Equal(SKColors.White, bitmap.GetPixel(110 + 42, 110 - 42));
            // Both diagonal points lie 42 times the square root of 2, about 59.4 pixels or 0.594
            // units, from the centre, inside the ring's stroke, so their different colours show
            // the quarter arc covering one point and not the other.
            Assert.Equal(new SKColor(24, 75, 140), bitmap.GetPixel(110 - 42, 110 + 42));
        }
    }
}
