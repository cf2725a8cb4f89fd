/*
 * Runs view-model notification actions immediately when the attached Integration has a view model,
 * and queues them otherwise. Queued actions are drained in FIFO order when the integration raises
 * ViewModelChanged. SetIntegration must be called before NotifyViewModel, because
 * CanExecuteNotification reads _integration without a null check. The queue is concurrent, so
 * callers on different threads can enqueue safely while a drain runs.
 */
using System;
using System.Collections.Concurrent;

namespace Dorrivan.DeviceAppEvo.Helpers
{
    class SafeViewModelNotification<T> where T : class
    {
        private Integration<T> _integration;
        private readonly ConcurrentQueue<Action> _pendingNotifications = new ConcurrentQueue<Action>();

        public SafeViewModelNotification()
        {
        }

        public void SetIntegration(Integration<T> integration)
        {
            // Unhooks the previous integration, so only the current integration's changes drain
            // the queue. Queued actions carry over to the new integration.
            if (_integration != null)
            {
                _integration.ViewModelChanged -= IntegrationOnViewModelChanged;
            }

            _integration = integration;
            _integration.ViewModelChanged += IntegrationOnViewModelChanged;
        }

        public void NotifyViewModel(Action notificationAction)
        {
            if (CanExecuteNotification())
            {
                notificationAction();
            }
            else
            {
                _pendingNotifications.Enqueue(notificationAction);
            }
        }

        private void IntegrationOnViewModelChanged()
        {
            ExecutePendingNotifications();
        }

        private void ExecutePendingNotifications()
        {
            // The view model is rechecked before each action. If it becomes null partway through
            // the drain, the remaining actions stay queued for the next change.
            while (CanExecuteNotification() && HasItems())
            {
                ExecuteNextPendingNotification();
            }
        }

        private void ExecuteNextPendingNotification()
        {
            if (_pendingNotifications.TryDequeue(out Action action))
            {
                action();
            }
        }

        private bool HasItems()
        {
            return _pendingNotifications.Count > 0;
        }

        private bool CanExecuteNotification()
        {
            return _integration.ViewModel != null;
        }
    }
}
