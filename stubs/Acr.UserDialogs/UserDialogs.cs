// Stand-in for Acr.UserDialogs: UserDialogs.Instance keeps every open dialog and toast for the phone host to show and answer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public static class UserDialogs
    {
        private static readonly List<OpenDialog> Open = new List<OpenDialog>();
        private static readonly List<PendingToast> Toasts = new List<PendingToast>();

        /// <summary>
        /// No dialog is drawn in this stub. Dialogs wait in a list until the host calls Choose or
        /// Hide, whereas Acr.UserDialogs shows native platform dialogs.
        /// </summary>
        public static IUserDialogs Instance { get; } = new UserDialogsImpl();

        /// <summary>Phone host hook: the dialogs open now, oldest first; the last one is on top.</summary>
        public static IReadOnlyList<OpenDialog> OpenDialogs
        {
            get { lock (Open) return Open.ToArray(); }
        }

        /// <summary>Phone host hook: the toasts shown since the last call, oldest first.</summary>
        public static IReadOnlyList<string> TakeToasts()
        {
            lock (Toasts)
            {
                var toasts = Toasts.Select(t => t.Text).ToArray();
                Toasts.Clear();
                return toasts;
            }
        }

        internal static void Add(OpenDialog dialog)
        {
            lock (Open) Open.Add(dialog);
        }

        internal static bool Remove(OpenDialog dialog)
        {
            lock (Open) return Open.Remove(dialog);
        }

        private static IDisposable AddToast(string text)
        {
            var toast = new PendingToast { Text = text };
            lock (Toasts) Toasts.Add(toast);
            return toast;
        }

        /// <summary>A toast the host has not shown yet; disposing it withdraws it.</summary>
        private class PendingToast : IDisposable
        {
            public string Text;

            public void Dispose()
            {
                lock (Toasts) Toasts.Remove(this);
            }
        }

        private class UserDialogsImpl : IUserDialogs
        {
            private readonly object _loadingLock = new object();
            private IProgressDialog _loading;

            public IDisposable Alert(string message, string title = null, string okText = null) =>
                Alert(new AlertConfig { Message = message, Title = title, OkText = okText ?? "Ok" });

            public IDisposable Alert(AlertConfig config) =>
                Show(config.Title, config.Message, new[] { config.OkText }, _ => config.OnAction?.Invoke());

            public Task AlertAsync(string message, string title = null, string okText = null)
            {
                var answered = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                Show(title, message, new[] { okText ?? "Ok" }, _ => answered.TrySetResult(true));
                return answered.Task;
            }

            public IDisposable Confirm(ConfirmConfig config) =>
                Show(config.Title, config.Message, new[] { config.OkText, config.CancelText }, choice => config.OnAction?.Invoke(choice == 0));

            public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null) =>
                ConfirmAsync(new ConfirmConfig { Message = message, Title = title, OkText = okText ?? "Ok", CancelText = cancelText ?? "Cancel" });

            public Task<bool> ConfirmAsync(ConfirmConfig config)
            {
                var answered = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                Show(config.Title, config.Message, new[] { config.OkText, config.CancelText }, choice =>
                {
                    config.OnAction?.Invoke(choice == 0);
                    answered.TrySetResult(choice == 0);
                });
                return answered.Task;
            }

            public IDisposable ActionSheet(ActionSheetConfig config)
            {
                var options = config.Options.ToList();
                if (config.Cancel != null) options.Add(config.Cancel);
                return Show(config.Title, config.Message, options.Select(o => o.Text).ToArray(), choice => options[choice].Action?.Invoke());
            }

            /// <summary>
            /// The dismissTimer is ignored here. The toast stays queued until TakeToasts collects
            /// it or it is disposed, whereas Acr.UserDialogs closes a toast when its timer runs
            /// out.
            /// </summary>
            public IDisposable Toast(string title, TimeSpan? dismissTimer = null) => AddToast(title);

            public void ShowLoading(string title = null, MaskType? maskType = null)
            {
                lock (_loadingLock)
                {
                    _loading?.Hide();
                    _loading = Loading(title, null, null, true, maskType);
                }
            }

            public void HideLoading()
            {
                lock (_loadingLock)
                {
                    _loading?.Hide();
                    _loading = null;
                }
            }

            /// <summary>
            /// In this stub, maskType is ignored by both Loading and Progress; in Acr.UserDialogs
            /// it sets the mask drawn behind the dialog.
            /// </summary>
            public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null) =>
                Progress(title, onCancel, cancelText, show, false);

            public IProgressDialog Progress(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null) =>
                Progress(title, onCancel, cancelText, show, true);

            private static IProgressDialog Progress(string title, Action onCancel, string cancelText, bool show, bool isProgress)
            {
                var choices = onCancel == null ? new string[0] : new[] { cancelText ?? "Cancel" };
                var dialog = new OpenDialog(title, null, choices, _ => onCancel(), isProgress);
                if (show) Add(dialog);
                return dialog;
            }

            private static OpenDialog Show(string title, string message, string[] choices, Action<int> onChoice)
            {
                var dialog = new OpenDialog(title, message, choices, onChoice, false);
                Add(dialog);
                return dialog;
            }
        }
    }

    /// <summary>
    /// Stand-in only: a dialog open on the phone, kept until the user answers it or the app closes it.
    /// </summary>
    public sealed class OpenDialog : IProgressDialog
    {
        private readonly Action<int> _onChoice;

        internal OpenDialog(string title, string message, IReadOnlyList<string> choices, Action<int> onChoice, bool isProgress)
        {
            Title = title;
            Message = message;
            Choices = choices;
            _onChoice = onChoice;
            IsProgress = isProgress;
        }

        public string Title { get; }
        public string Message { get; }

        /// <summary>The buttons the user can press; empty for a loading dialog that cannot be cancelled.</summary>
        public IReadOnlyList<string> Choices { get; }

        /// <summary>True for a progress dialog, whose PercentComplete the app updates.</summary>
        public bool IsProgress { get; }

        public int PercentComplete { get; set; }

        /// <summary>Phone host hook: the user pressed Choices[index]; the dialog closes and its action runs.</summary>
        public void Choose(int index)
        {
            if (index < 0 || index >= Choices.Count) throw new ArgumentOutOfRangeException(nameof(index));
            if (UserDialogs.Remove(this)) _onChoice?.Invoke(index);
        }

        public void Hide() => UserDialogs.Remove(this);

        public void Dispose() => Hide();
    }
}
