using System;

namespace Dorrivan.DeviceAppEvo.Views.Support
{
    /// <summary>
    /// Builds an event handler that keeps its target only weakly, so subscribing to a long-lived
    /// service does not keep e.g. a view model alive. Once the target is collected, the handler does
    /// nothing.
    /// </summary>
    public static class WeakEventHandler<T>
    {
        public static Action<T> Create<TTarget>(TTarget target, Action<TTarget, T> handler) where TTarget : class
        {
            var weakTarget = new WeakReference<TTarget>(target);

            return argument =>
            {
                if (weakTarget.TryGetTarget(out var liveTarget))
                {
                    handler(liveTarget, argument);
                }
            };
        }
    }
}
