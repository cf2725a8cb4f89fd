/*
 * Connects the manuals page view model to downloading, opening and deleting manual files. Download
 * and open requests both go through DownloadManual. It first checks internet access while a
 * loading indicator shows, then lets the download operations decide whether to fetch the file,
 * based on whether Wi-Fi is connected and possibly on the user's answer. Opening tries the already
 * downloaded file first and falls back to downloading it and opening again. Callbacks from the
 * open path go through the safe view model notification helper, while the download path calls the
 * view model directly.
 */
using System;
using Dorrivan.DeviceAppEvo.Views.Manuals;
using Dorrivan.Libs.App.Manuals.Contracts;
using Dorrivan.Libs.App.Communication.Contracts;
using Dorrivan.Libs.App.Core;
using System.Threading.Tasks;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Dorrivan.Libs.App.Extensions;
using Dorrivan.DeviceAppEvo.DownloadOperations.Contracts;
using Dorrivan.DeviceAppEvo.Helpers;
using Unity;

namespace Dorrivan.DeviceAppEvo
{
    class DownloadManualsIntegrations : Integration<ManualsPageViewModel>
    {
        private readonly IDocumentDownloader _documentDownloader;
        private readonly IDocumentService _documentService;
        private readonly IDocumentFactory _documentFactory;
        private readonly IInternetConnectionChecker _internetConnectionChecker;
        private readonly IWiFiConnectionChecker _wiFiConnectionChecker;
        private readonly IDownloadOperations _downloadOperations;
        private readonly SafeViewModelNotification<ManualsPageViewModel> _safeViewModelNotification;
        private readonly IManualDownloadErrorFactory _downloadErrorFactory;

        /// <summary>
        /// The Unity Dependency attribute resolves the downloader registered under the name
        /// ManualsDownloader instead of the default registration.
        /// </summary>
        public DownloadManualsIntegrations([Dependency("ManualsDownloader")] IDocumentDownloader documentDownloader,
                                           IDocumentService documentService,
                                           IManualDownloadErrorFactory downloadErrorFactory,
                                           IDocumentFactory documentFactory,
                                           IInternetConnectionChecker internetConnectionChecker,
                                           IWiFiConnectionChecker wiFiConnectionChecker,
                                           IDownloadOperations downloadOperations,
                                           SafeViewModelNotification<ManualsPageViewModel> safeViewModelNotification)
        {
            _documentDownloader = documentDownloader;
            _documentService = documentService;
            _downloadErrorFactory = downloadErrorFactory;
            _documentFactory = documentFactory;
            _internetConnectionChecker = internetConnectionChecker;
            _wiFiConnectionChecker = wiFiConnectionChecker;
            _downloadOperations = downloadOperations;
            _safeViewModelNotification = safeViewModelNotification;

            // Gives the notification helper a reference to this integration before any
            // NotifyViewModel call can be made.
            safeViewModelNotification.SetIntegration(this);
        }

        protected override void SubscribeEvents(ManualsPageViewModel viewModel)
        {
            viewModel.DownloadManual += OnDownloadManual;
            viewModel.OpenManual += OnOpenManual;
            viewModel.DeleteManual += OnDeleteManual;
        }

        protected override void UnsubscribeEvents(ManualsPageViewModel viewModel)
        {
            viewModel.DownloadManual -= OnDownloadManual;
            viewModel.OpenManual -= OnOpenManual;
            viewModel.DeleteManual -= OnDeleteManual;
        }

        private void OnDeleteManual(Manual manual)
        {
            DeleteManual(manual);
            // Deletion is by file name only, and the view model is notified after the downloader
            // call returns.
            ViewModel.OnDeletedManual(manual);
        }

        private void DeleteManual(Manual manual)
        {
            _documentDownloader.DeleteFile(manual.FileName);
        }

        private async void OnDownloadManual(Manual manual)
        {
            // Each callback reads ViewModel at the moment it runs. Progress or results that arrive
            // after the page unloads find null and are dropped instead of reaching a stale view
            // model.
            await DownloadManual(manual, onSuccess: () => ViewModel?.OnDownloadedManual(manual),
                                         onProgressChanged: progress => ViewModel?.UpdateProgress(manual, progress),
                                         onError: error => ViewModel?.OnManualDownloadError(error),
                                         requestDownloadOnMobileNetwork: () => ViewModel?.RequestDownloadOnMobileNetworkMessage(manual));
        }

        private void OnOpenManual(Manual manual)
        {
            // Every callback except the mobile-network prompt is wrapped in NotifyViewModel. The
            // prompt is a Func<Task<bool>>, and its returned task carries the user's answer back
            // to ShallDownload.
            OpenManual(manual, onDownloadedManual: () => _safeViewModelNotification.NotifyViewModel(() => ViewModel?.OnDownloadedManual(manual)),
                        onDownloadProgressChanged: progress => _safeViewModelNotification.NotifyViewModel(() => ViewModel?.UpdateProgress(manual, progress)),
                        onError: error => _safeViewModelNotification.NotifyViewModel(() => ViewModel?.OnManualDownloadError(error)),
                        requestDownloadOnMobileNetwork: () => ViewModel?.RequestDownloadOnMobileNetworkMessage(manual));
        }

        private async Task DownloadManual(Manual manual, Action onSuccess, Action<double> onProgressChanged,
                                          Action<ManualDownloadError> onError, Func<Task<bool>> requestDownloadOnMobileNetwork)
        {
            // With no connection the user sees a message and nothing else happens: no error
            // callback runs and no download starts.
            if (await IsNoInternetConnectionAvailable())
            {
                _safeViewModelNotification.NotifyViewModel(() => ViewModel.ShowNoInternetConnectionMessage());
                return;
            }

            // Wi-Fi state is read once here and handed to ShallDownload together with the prompt.
            bool isWifiConnected = _wiFiConnectionChecker.IsConnected();

            // The downloader's own progress argument is not used; the percentage is recomputed
            // from bytesLoaded for this manual. HandleTask receives onSuccess and an error handler
            // that turns the exception into a ManualDownloadError through the factory.
            await _downloadOperations.ShallDownload(isWifiConnected, requestDownloadOnMobileNetwork,
                                                    async () => await _documentDownloader.DownloadFileAsync(manual.FileName, (bytesLoaded, totalBytesToLoad, progress) => onProgressChanged(_downloadOperations.CalculateDownloadPercentage(manual, bytesLoaded)))
                                                                                          .HandleTask(onSuccess, null, exception => onError(_downloadErrorFactory.CreateForException(exception))));
        }

        private void OpenManual(Manual manual, Action onDownloadedManual, Action<double> onDownloadProgressChanged,
                                 Action<ManualDownloadError> onError, Func<Task<bool>> requestDownloadOnMobileNetwork)
        {
            // The first callback opens the stored file by wrapping the stream in a document named
            // after the manual and passing it to the document service. The second callback
            // downloads the manual, reports completion, then calls OpenManual again with the same
            // callbacks so loading is retried on the new file.
            _documentDownloader.LoadDownloadedFile(manual.FileName,
                                                    stream => _documentService.Open(_documentFactory.CreateFromStream(stream, manual.FileName)),
                                                    async () =>
                                                    {
                                                        await DownloadManual(manual, () =>
                                                                              {
                                                                                  onDownloadedManual();
                                                                                  OpenManual(manual, onDownloadedManual, onDownloadProgressChanged,
                                                                                             onError, requestDownloadOnMobileNetwork);
                                                                              }, onDownloadProgressChanged,
                                                                              onError, requestDownloadOnMobileNetwork);
                                                    });
        }

        private async Task<bool> IsNoInternetConnectionAvailable()
        {
            // The loading indicator covers only the connectivity check and is hidden before any
            // download starts.
            _safeViewModelNotification.NotifyViewModel(() => ViewModel.ShowLoading());
            bool noInternetConnection = await _internetConnectionChecker.IsNotConnectedAsync();
            _safeViewModelNotification.NotifyViewModel(() => ViewModel.HideLoading());
            return noInternetConnection;
        }
    }
}
