/*
 * Shows a full-screen animated progress view and starts a 100 ms periodic timer in the
 * constructor. Each tick raises the view's progress until it reaches 1, and disposing the page
 * disposes the timer.
 */
using System;
using Dorrivan.Libs.App.Threading;
using Dorrivan.Libs.AnimatedProgress.SkiaSharp;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views
{
    public class AnimationDemoPage : ContentPage, IDisposable
    {
        private readonly Dorrivan.Libs.App.Threading.Timer _timer;

        public AnimationDemoPage()
        {
            Content = new AnimatedProgressView
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor = new Color(0.078, 0.49, 0.839),
                RunAnimation = true,
                Progress = 0
            };

            _timer = Dorrivan.Libs.App.Threading.Timer.CreateTimerWithPeriod(TimeSpan.FromMilliseconds(100));
            _timer.Elapsed += Timer_OnElapsed;
            _timer.Start();
        }

        public void Dispose()
        {
            _timer?.Dispose();
        }

        private void Timer_OnElapsed(object sender, EventArgs e)
        {
            // The type pattern skips ticks if Content has been replaced. Progress grows by 0.001
            // per 100 ms tick, so it needs about 1000 ticks, roughly 100 seconds, to reach 1.
            // After that the timer keeps firing but changes nothing.
            if (Content is AnimatedProgressView animatedProgressView && animatedProgressView.Progress < 1)
            {
                animatedProgressView.Progress += 0.001;
            }
        }
    }
}
