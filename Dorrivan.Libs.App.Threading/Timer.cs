/*
 * Wraps a System.Threading.Timer that raises Elapsed and is created idle, with both times
 * infinite. Start and Stop flip a flag and then push the effective delay and period into the inner
 * timer; stopped means infinite for both. CreateTimerWithPeriod uses zero delay, so Start fires at
 * once and then every period.
 */
using System;
using System.Threading;
using Dorrivan.Libs.App.Threading.Contracts;
using ITimer = Dorrivan.Libs.App.Threading.Contracts.ITimer;

namespace Dorrivan.Libs.App.Threading
{
    public class Timer : ITimer, IDisposable
    {
        private readonly TimeSpan _delay;
        private readonly TimeSpan _period;
        private readonly System.Threading.Timer _timer;
        private bool _isStarted;

        private Timer(TimeSpan delay, TimeSpan period)
        {
            _delay = delay;
            _period = period;
            _timer = new System.Threading.Timer(TimerCallback, null, Timeout.Infinite, Timeout.Infinite);
        }

        public event EventHandler Elapsed;

        public static Timer CreateTimerWithPeriod(TimeSpan period)
        {
            return new Timer(TimeSpan.Zero, period);
        }

        public void Dispose()
        {
            _timer?.Dispose();
        }

        public void Start()
        {
            _isStarted = true;
            UpdateTimer();
        }

        public void Stop()
        {
            _isStarted = false;
            UpdateTimer();
        }

        private TimeSpan GetEffectiveDelay()
        {
            // An infinite delay keeps the inner timer from firing; e.g. Stop turns it to
            // (infinite, infinite), and a later Start restarts it from zero delay.
            if (!_isStarted)
            {
                return Timeout.InfiniteTimeSpan;
            }
            return _delay;
        }

        private TimeSpan GetEffectivePeriod()
        {
            if (!_isStarted)
            {
                return Timeout.InfiniteTimeSpan;
            }
            return _period;
        }

        private void TimerCallback(object state)
        {
            // Runs on a thread-pool thread, so handlers can overlap if one tick takes longer than
            // the period.
            Elapsed?.Invoke(this, EventArgs.Empty);
        }

        private void UpdateTimer()
        {
            _timer.Change(GetEffectiveDelay(), GetEffectivePeriod());
        }
    }
}
