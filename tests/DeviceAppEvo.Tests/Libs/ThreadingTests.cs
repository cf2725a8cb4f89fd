/*
 * Checks the throttled execution, the cancellation token provider and the timer, using real delays
 * and waits.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Dorrivan.Libs.App.Threading;
using Xunit;

namespace DeviceAppEvo.Tests.Libs
{
    public class ThreadingTests
    {
        [Fact]
        public async Task Throttled_calls_run_only_the_last_action_once()
        {
            // Three calls arrive inside the 200 ms window, and only the last action is expected to
            // run, once.
            var throttle = new ThrottledExecution(TimeSpan.FromMilliseconds(200));
            var runs = "";

            throttle.Throttle(() => runs += "1");
            throttle.Throttle(() => runs += "2");
            throttle.Throttle(() => runs += "3");
            // Polls for up to five seconds until the first run, then waits 400 ms more so a second
            // run would show.
            for (var i = 0; i < 50 && runs == ""; i++)
            {
                await Task.Delay(100);
            }
            await Task.Delay(400);

            Assert.Equal("3", runs);
        }

        [Fact]
        public void Cancel_cancels_the_handed_out_tokens_and_the_next_token_is_fresh()
        {
            var provider = new CancellationTokenProvider();
            var first = provider.GetUncancelledToken();

            // Cancel is expected to cancel the token already handed out, while the next call gives
            // a new, uncanceled token.
            provider.Cancel();

            Assert.True(first.IsCancellationRequested);
            Assert.False(provider.GetUncancelledToken().IsCancellationRequested);
        }

        [Fact]
        public void The_timer_fires_from_start_until_stop()
        {
            using (var timer = Dorrivan.Libs.App.Threading.Timer.CreateTimerWithPeriod(TimeSpan.FromMilliseconds(20)))
            using (var elapsed = new SemaphoreSlim(0))
            {
                timer.Elapsed += (s, e) => elapsed.Release();

                // Before Start, no tick is expected within 100 ms.
                Assert.False(elapsed.Wait(100));
                timer.Start();
                // Two ticks in a row show that the timer keeps repeating.
                Assert.True(elapsed.Wait(5000) && elapsed.Wait(5000));
                timer.Stop();
                // After Stop, the sleep lets any tick already under way land and the loop drains
                // it. No further tick may then come within 200 ms.
                Thread.Sleep(100);
                while (elapsed.Wait(0)) { }
                Assert.False(elapsed.Wait(200));
            }
        }
    }
}
