/*
 * Passes the seal checks a view model asks to share to a sharing service, together with a
 * localized subject read under the key ShareSealCheckSubject. When the service calls back,
 * completion is reported to the view model through the shared notifier, which this object links to
 * itself on construction.
 */
using System.Collections.Generic;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Export.Contracts;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.DeviceAppEvo.Views;
using Dorrivan.DeviceAppEvo.Helpers;

namespace Dorrivan.DeviceAppEvo
{
    class ShareSealChecksIntegration : Integration<IShareSealChecksViewModel>
    {
        private readonly IShareSealCheckService _shareSealCheckService;
        private readonly IStringLocalizer _stringLocalizer;
        private readonly SafeViewModelNotification<IShareSealChecksViewModel> _safeViewModelNotification;

        public ShareSealChecksIntegration(IShareSealCheckService shareSealCheckService, IStringLocalizer stringLocalizer,
            SafeViewModelNotification<IShareSealChecksViewModel> safeViewModelNotification)
        {
            _shareSealCheckService = shareSealCheckService;
            _stringLocalizer = stringLocalizer;
            _safeViewModelNotification = safeViewModelNotification;

            safeViewModelNotification.SetIntegration(this);
        }

        protected override void SubscribeEvents(IShareSealChecksViewModel viewModel)
        {
            viewModel.ShareSealChecks += OnShareSealChecks;
        }

        protected override void UnsubscribeEvents(IShareSealChecksViewModel viewModel)
        {
            viewModel.ShareSealChecks -= OnShareSealChecks;
        }

        private void OnShareSealChecks(IEnumerable<SealCheck> sealChecks)
        {
            // The completion callback reads ViewModel only when it runs, and the null-conditional
            // call skips the notification if no view model is attached by then.
            _shareSealCheckService.ShareSealCheck(
                sealChecks,
                _stringLocalizer.GetString("ShareSealCheckSubject"),
                () => _safeViewModelNotification.NotifyViewModel(() => ViewModel?.OnShareSealChecksCompleted()));
        }
    }
}
