/*
 * Runs seal-check archiving for the seal-check list page view model. An ArchiveSealChecks event
 * shows a cancelable loading dialog and hands the checks to the archiver. It then archives
 * straight away or first asks the archiver to detect a MELAview. Each completion path shown hides
 * the dialog and then reports to the view model through Device.BeginInvokeOnMainThread. The dialog
 * lives in one shared field, so ShowLoading has to run before any callback that calls
 * DestroyLoadingDialog. The ContinueArchiveSealChecks event resumes archiving with a new token but
 * does not open a dialog of its own.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Dorrivan.DeviceAppEvo.Communication.Contracts;
using Dorrivan.DeviceAppEvo.Views;
using Dorrivan.DeviceAppEvo.Views.SealCheck;
using Dorrivan.Libs.App.Communication.Contracts;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.Threading.Contracts;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace Dorrivan.DeviceAppEvo
{
    
    internal partial class ArchiveSealChecksIntegration : Integration<SealCheckListPageViewModel>
    {
        private readonly IUserDialogs _userDialogs;
        private readonly IStringLocalizer _stringLocalizer;
        private readonly ISealCheckArchiver _sealCheckArchiver;
        private readonly ICancellationTokenProvider _cancellationTokenProvider;

        /// <summary>
        /// The dialog now on screen, or null. ShowLoading sets it and DestroyLoadingDialog clears
        /// it.
        /// </summary>
        private IProgressDialog _loading;
        
        public ArchiveSealChecksIntegration(
            IUserDialogs userDialogs,
            IStringLocalizer stringLocalizer,
            ISealCheckArchiver sealCheckArchiver,
            ICancellationTokenProvider cancellationTokenProvider)
        {
            _userDialogs = userDialogs;
            _stringLocalizer = stringLocalizer;
            _sealCheckArchiver = sealCheckArchiver;
            _cancellationTokenProvider = cancellationTokenProvider;
        }

        protected override void SubscribeEvents(SealCheckListPageViewModel viewModel)
        {
            viewModel.ArchiveSealChecks += OnArchiveSealChecks;
            viewModel.ContinueArchiveSealChecks += OnContinueArchiveSealChecks;
        }

        protected override void UnsubscribeEvents(SealCheckListPageViewModel viewModel)
        {
            viewModel.ArchiveSealChecks -= OnArchiveSealChecks;
            viewModel.ContinueArchiveSealChecks -= OnContinueArchiveSealChecks;
        }

        /// <summary>
        /// With a stored MELAview address the seal checks are archived at once; otherwise MELAview
        /// is searched for first, and when none answers the view model leads the user to connect one.
        /// </summary>
        private async void OnArchiveSealChecks(IEnumerable<Core.SealCheck> sealChecks)
        {
            // The dialog's cancel button is wired to the Cancel method of the same provider that
            // issues this token.
            CancellationToken cancellationToken = _cancellationTokenProvider.GetUncancelledToken();
            ShowLoading(AppResources.ArchivingSealChecks, _cancellationTokenProvider.Cancel);
            // The checks are stored in the archiver before either path runs, because
            // ContinueArchiveSealChecks passes only a token and relies on that stored set.
            _sealCheckArchiver.SetSealChecksToArchive(sealChecks);

            if (_sealCheckArchiver.HasValidMelaviewIpAddress)
            {
                await ContinueArchiveSealChecks(cancellationToken);
                return;
            }

            // Success goes on to ContinueArchiveSealChecks with the same token. When no MELAview
            // answers, the dialog closes and the view model is told. The third callback only hides
            // the dialog and tells the view model nothing.
            await _sealCheckArchiver.DetectMelaviewAsync(ContinueArchiveSealChecks,
                () =>
                {
                    DestroyLoadingDialog();
                    Device.BeginInvokeOnMainThread(() => ViewModel?.OnMelaviewDetectionFailed());
                }, DestroyLoadingDialog, cancellationToken);
        }

        /// <summary>
        /// Asks the provider for a token again instead of reusing the one taken in
        /// OnArchiveSealChecks.
        /// </summary>
        async void OnContinueArchiveSealChecks() =>
            await ContinueArchiveSealChecks(_cancellationTokenProvider.GetUncancelledToken());

        /// <summary>
        /// Both entry points share this method. It archives the set stored by
        /// SetSealChecksToArchive and maps the archiver's success and error callbacks onto the view
        /// model.
        /// </summary>
        async Task ContinueArchiveSealChecks(CancellationToken cancellationToken)
        {
            await _sealCheckArchiver.ContinueArchiveAsync(
                () =>
                {
                    // The dialog is hidden first, and the view model is then notified on the main
                    // thread, because this callback is dispatched there explicitly.
                    DestroyLoadingDialog();
                    Device.BeginInvokeOnMainThread(ViewModel.OnArchiveSealChecksFinished);
                },
                sendSealCheckError =>
                {
                    DestroyLoadingDialog();
                    Device.BeginInvokeOnMainThread(() => { ViewModel.OnArchiveSealChecksFailed(sendSealCheckError); });
                }, cancellationToken);
        }

        /// <summary>
        /// The key is a resource key, localized together with the cancel label. The final true
        /// argument makes Acr.UserDialogs show the dialog at once.
        /// </summary>
        private void ShowLoading(string key, Action onCancel = null)
        {
            string loadingLabel = _stringLocalizer.GetString(key);
            string cancelLabel = _stringLocalizer.GetString(AppResources.Cancel);
            _loading = _userDialogs.Loading(loadingLabel, onCancel, cancelLabel, true);
        }

        /// <summary>
        /// A second call finds _loading null and does nothing.
        /// </summary>
        private void DestroyLoadingDialog()
        {
            _loading?.Hide();
            _loading = null;
        }
    }
}
