/*
 * Backs a tutorials page by holding the grouped tutorial list, the last-download date and the
 * update and connection flags, while the actual loading and refreshing is done by whoever
 * subscribes to the LoadTutorials and UpdateTutorials events. Navigating to the page raises
 * LoadTutorials. The refresh command sets IsUpdating and raises UpdateTutorials, and the busy flag
 * is cleared either when Tutorials is assigned or when OnUpdateTutorialsError is called. Opening a
 * video first probes the configured host and port behind a loading dialog, then asks for
 * confirmation when not on Wi-Fi, and then navigates to the video player with the tutorial's video
 * id.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.Libs.App.Core;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Dorrivan.Libs.App.Tutorials.Contracts;
using Prism.AppModel;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Tutorials
{
    public class TutorialsPageViewModel : ViewModelBase, ICheckInternetViewmodel
    {
        private readonly IDeviceService _deviceService;
        private readonly IInternetConnectionChecker _internetConnectionChecker;
        private readonly IWiFiConnectionChecker _wiFiConnectionChecker;
        private readonly string _videoProbeAddress;
        private readonly int _videoProbePort;
        private DateTime _fileDate;
        private bool _isUpdating;
        private Group<Tutorial>[] _tutorials;
        /// <summary>
        /// Starts true so the page shows no disconnected state before any check, and this class
        /// never changes it itself.
        /// </summary>
        private bool _isConnected = true;

        public TutorialsPageViewModel(INavigationService navigationService,
            IStringLocalizer stringLocalizer,
            IUserDialogs userDialogs,
            IDeviceService deviceService,
            IInternetConnectionChecker internetConnectionChecker,
            IWiFiConnectionChecker wiFiConnectionChecker,
            [Unity.Dependency("VideoProbeAddress")] string videoProbeAddress,
            [Unity.Dependency("VideoProbePort")] int videoProbePort)
            : base(navigationService, stringLocalizer, userDialogs)
        {
            // Subscribing here means every navigation to the page, not only the first, raises
            // LoadTutorials.
            NavigatingTo += OnNavigatingTo;

            _deviceService = deviceService;
            _internetConnectionChecker = internetConnectionChecker;
            _wiFiConnectionChecker = wiFiConnectionChecker;
            _videoProbeAddress = videoProbeAddress;
            _videoProbePort = videoProbePort;
        }

        public event Action LoadTutorials;
        public event Action UpdateTutorials;

        public bool IsUpdating
        {
            get => _isUpdating;
            set => SetProperty(ref _isUpdating, value);
        }

        public Command RefreshCommand { get; private set; }
        public Command OpenVideoCommand { get; private set; }

        public Group<Tutorial>[] Tutorials
        {
            get => _tutorials;
            set
            {
                // IsUpdating is cleared on any assignment, even of null or the same array, so
                // subscribers end a refresh by setting this property.
                SetProperty(ref _tutorials, value);
                IsUpdating = false;
            }
        }

        public DateTime FileDate
        {
            get => _fileDate;
            set
            {
                SetProperty(ref _fileDate, value);
                // FileDateText is computed, so its change has to be raised by hand whenever
                // FileDate is set.
                RaisePropertyChanged(nameof(FileDateText));
            }
        }

        public string FileDateText => this["Updated"] + ": " + DisplayFileDate;

        public bool IsConnected
        {
            get => _isConnected;
            set => SetProperty(ref _isConnected, value);
        }

        /// <summary>
        /// The default value stands for no download yet and shows the localized "Never". Any other
        /// value is shown day-first with zero-padded 24-hour time.
        /// </summary>
        private string DisplayFileDate => FileDate == default(DateTime)
            ? this["Never"]
            : $"{FileDate:dd.MM.yyyy HH:mm}";

        /// <summary>
        /// Subscribers call this when an update fails, so the refresh indicator stops and a toast
        /// reports the failure.
        /// </summary>
        public void OnUpdateTutorialsError()
        {
            IsUpdating = false;

            UserDialogs.Toast(this["ManualDownloadError_DownloadFailed"]);
        }

        protected override void InitializeCommands()
        {
            RefreshCommand = new Command(OnRefresh);
            OpenVideoCommand = new Command<Tutorial>(OnOpenVideo);
        }

        /// <summary>
        /// When there are no subscribers, the null-conditional call does nothing.
        /// </summary>
        protected virtual void OnLoadTutorials()
        {
            LoadTutorials?.Invoke();
        }

        protected virtual void OnUpdateTutorials()
        {
            UpdateTutorials?.Invoke();
        }

        private async void OnOpenVideo(Tutorial tutorial)
        {
            // When the probe fails, only a two-second toast is shown and nothing is navigated.
            if (!await IsInternetConnectionAvailable())
            {
                UserDialogs.Toast(this["FailedToAccessTutorials"], TimeSpan.FromSeconds(2));
                return;
            }

            // Short-circuit evaluation means the confirmation dialog appears only without Wi-Fi,
            // and declining it aborts.
            var allowNavigation = _wiFiConnectionChecker.IsConnected() ||
                                  await UserDialogs.ConfirmAsync(
                                      new ConfirmConfig
                                      {
                                          Title = this["MobileDownload"],
                                          Message = this["DisclaimerVideoViaMobileNetwork"]
                                      });

            if (!allowNavigation)
                return;

            // Only Android and iOS navigate, and any other platform returns without action.
            if (_deviceService.RuntimePlatform == RuntimePlatform.Android)
            {
                await NavigateAsync("VideoPlayerPage" +
                                    $"?video={tutorial.VideoId}");
            }
            else if (_deviceService.RuntimePlatform == RuntimePlatform.iOS)
            {
                // The extra useModalNavigation=true query parameter asks Prism to present the
                // player modally on iOS.
                await NavigateAsync("VideoPlayerPage" + 
                                    $"?video={tutorial.VideoId}" +
                                    $"&useModalNavigation=true");
            }

        }

        private void OnNavigatingTo(INavigationParameters navigationParameters)
        {
            OnLoadTutorials();
        }

        private void OnRefresh()
        {
            // The flag is set before the event is raised, so the indicator stays on while
            // subscribers work until Tutorials is assigned or OnUpdateTutorialsError is called.
            IsUpdating = true;

            OnUpdateTutorials();
        }

        private async Task<bool> IsInternetConnectionAvailable()
        {
            // The loading dialog covers the probe, which may take a while.
            UserDialogs.ShowLoading();

            // Reachability is judged by a connection to the video host's port (configured as
            // VideoProbeAddress and VideoProbePort), not by general network state.
            var result = await _internetConnectionChecker.IsReachableAsync(_videoProbeAddress, _videoProbePort);

            UserDialogs.HideLoading();

            return result;
        }
    }
}
