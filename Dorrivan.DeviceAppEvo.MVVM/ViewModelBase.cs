/*
 * Base view model that links Prism navigation callbacks to the application's loaded and unloaded
 * view-model events, and wraps the injected navigation service so forward navigation is logged and
 * debounced. Initialize and OnNavigatedTo raise the loaded event on the current application when
 * it implements IApplication, then fire this instance's own event. OnNavigatedFrom fires its event
 * first and then raises the unloaded event. Each NavigateAsync overload records the target page
 * name in the shared MemoryLogger and then goes through DebounceNavigation, which lets one
 * navigation through and drops later ones for one second or until this view model is navigated to
 * again.
 */
using System;
using Prism.Mvvm;
using Prism.Navigation;
using Acr.UserDialogs;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.Logging.Contracts;
using System.Threading.Tasks;

namespace Dorrivan.DeviceAppEvo.MVVM
{
    public abstract class ViewModelBase : BindableBase, IViewModelBase, INavigationService, INavigationAware, IInitialize
    {
        public event Action<INavigationParameters> NavigatingTo;
        public event Action<INavigationParameters> NavigatedTo;
        public event Action<INavigationParameters> NavigatedFrom;

        /// <summary>
        /// Shared by every view model; when it is null, navigation skips page-name logging, and
        /// otherwise each navigation overwrites Info with the latest page name.
        /// </summary>
        public static IMemoryLogger MemoryLogger { get; set; }

        /// <summary>
        /// Stays null unless the three-argument constructor is used.
        /// </summary>
        protected IUserDialogs UserDialogs { get; }
        protected INavigationService NavigationService { get; }
        private IStringLocalizer StringLocalizer { get; }

        private readonly object _navigationDebounceLock = new object();
        private readonly TimeSpan _debounceTime = TimeSpan.FromSeconds(1);
        /// <summary>
        /// Per-instance gate, checked and cleared under the lock, and set back to true either by a
        /// delayed background task or by OnNavigatedTo.
        /// </summary>
        private bool _allowNavigation = true;

        protected ViewModelBase(INavigationService navigationService, IStringLocalizer stringLocalizer)
        {
            StringLocalizer = stringLocalizer;
            NavigationService = navigationService;
            // This runs before any derived constructor body, so overrides cannot rely on fields
            // that the derived constructor assigns.
            InitializeCommands();
        }

        protected ViewModelBase(INavigationService navigationService, IStringLocalizer stringLocalizer, IUserDialogs userDialogs) : this(navigationService, stringLocalizer)
        {
            UserDialogs = userDialogs;
        }

        protected abstract void InitializeCommands();

        public string this[string key] => StringLocalizer.GetString(key);

        #region INavigationAware

        public void Initialize(INavigationParameters parameters)
        {
            if (Xamarin.Forms.Application.Current is IApplication app)
            {
                app.RaiseLoadedViewModel(this);
            }

            NavigatingTo?.Invoke(parameters);
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            NavigatedFrom?.Invoke(parameters);

            if (Xamarin.Forms.Application.Current is IApplication app)
            {
                app.RaiseUnloadedViewModel(this);
            }
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Reopens the gate as soon as this page is navigated to, without waiting for the
            // debounce delay to end.
            _allowNavigation = true;

            if (Xamarin.Forms.Application.Current is IApplication app)
            {
                app.RaiseLoadedViewModel(this);
            }

            NavigatedTo?.Invoke(parameters);
        }

        #endregion

        #region INavigationService

        /// <summary>
        /// Back navigation goes straight to the service and is neither debounced nor logged.
        /// </summary>
        public Task<INavigationResult> GoBackAsync()
        {
            return NavigationService.GoBackAsync();
        }

        public Task<INavigationResult> GoBackAsync(INavigationParameters parameters)
        {
            return NavigationService.GoBackAsync(parameters);
        }

        public Task<INavigationResult> NavigateAsync(Uri uri)
        {
            SetMemoryLoggerInfo(uri.ToString());
            return DebounceNavigation(() => NavigationService.NavigateAsync(uri));
        }

        public Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters)
        {
            SetMemoryLoggerInfo(uri.ToString());
            return DebounceNavigation(() => NavigationService.NavigateAsync(uri, parameters));
        }

        public Task<INavigationResult> NavigateAsync(string name)
        {
            SetMemoryLoggerInfo(name);
            return DebounceNavigation(() => NavigationService.NavigateAsync(name));
        }

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters)
        {
            SetMemoryLoggerInfo(name);
            return DebounceNavigation(() => NavigationService.NavigateAsync(name, parameters));
        }

        #endregion

        #region Helper

        /// <summary>
        /// Returns the text after the last slash, so "NavigationPage/Home" gives "Home" and "a/"
        /// gives an empty string; input with no slash is returned unchanged, and so is null, empty
        /// or whitespace input.
        /// </summary>
        private string ExtractPageName(string info)
        {
            string pagename = info;
            if (!string.IsNullOrWhiteSpace(info))
            {
                int lastSlash = info.LastIndexOf("/", StringComparison.Ordinal);
                if (lastSlash != -1)
                {
                    pagename = info.Substring(lastSlash + 1, info.Length - lastSlash - 1);
                }
            }
            return pagename;
        }

        private void SetMemoryLoggerInfo(string info)
        {
            if (MemoryLogger == null)
            {
                return;
            }
            var pagename = ExtractPageName(info);
            MemoryLogger.Info = pagename;
        }

        private Task<INavigationResult> DebounceNavigation(Func<Task<INavigationResult>> navigationTaskFactory)
        {
            lock (_navigationDebounceLock)
            {
                // A call inside the debounce window does not navigate; it gets a new
                // NavigationResult instead of a result from the service.
                if (!_allowNavigation)
                {
                    return Task.FromResult((INavigationResult)new NavigationResult());
                }

                // The gate is closed before the navigation starts and while the lock is held, so a
                // second caller racing this one finds it already closed.
                DisableNavigationForDebounceTime();
                return navigationTaskFactory();
            }
        }

        private void DisableNavigationForDebounceTime()
        {
            _allowNavigation = false;
            // The reset runs on the thread pool after one second and is not awaited, so the
            // caller's navigation task is not held up by the delay.
            Task.Run(async () =>
            {
                await Task.Delay(_debounceTime);
                _allowNavigation = true;
            });
        }

        #endregion
    }
}
