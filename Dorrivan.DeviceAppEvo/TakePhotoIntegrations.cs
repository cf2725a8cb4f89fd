/*
 * Serves a view model's photo request by first checking and requesting camera permission, and only
 * then asking the image service for a picture. Every outcome (photo bytes, cancellation, denied or
 * ungrantable permission, or an exception) is passed to the view model through the shared
 * notifier, which this object links to itself in its constructor.
 */
using System;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Dorrivan.DeviceAppEvo.Views.SealCheck.TakeImageService;
using Dorrivan.DeviceAppEvo.Views;
using Dorrivan.Libs.App.Extensions;
using Dorrivan.DeviceAppEvo.Helpers;
using Unity;

namespace Dorrivan.DeviceAppEvo
{
    class TakePhotoIntegrations : Integration<ITakePhotoViewModel>
    {
        private readonly IPermissionChecker _cameraPermissionChecker;
        private readonly ITakeImageService _takeImageService;
        private readonly SafeViewModelNotification<ITakePhotoViewModel> _safeViewModelNotification;

        public TakePhotoIntegrations([Dependency("CameraPermissionChecker")]IPermissionChecker cameraPermissionChecker, ITakeImageService takeImageService,
            SafeViewModelNotification<ITakePhotoViewModel> safeViewModelNotification)
        {
            _cameraPermissionChecker = cameraPermissionChecker;
            _takeImageService = takeImageService;
            _safeViewModelNotification = safeViewModelNotification;

            _safeViewModelNotification.SetIntegration(this);
        }

        protected override void SubscribeEvents(ITakePhotoViewModel viewModel)
        {
            viewModel.TakePhoto += OnTakePhoto;
        }

        protected override void UnsubscribeEvents(ITakePhotoViewModel viewModel)
        {
            viewModel.TakePhoto -= OnTakePhoto;
        }

        private void OnTakePhoto()
        {
            // Only the exception callback uses ViewModel?., so only that outcome is skipped when
            // no view model is attached; the other outcomes call the view model directly once the
            // notifier runs them.
            TakePhoto(
                v => _safeViewModelNotification.NotifyViewModel(() => ViewModel.OnTakenPhoto(v)),
                () => _safeViewModelNotification.NotifyViewModel(() => ViewModel.TakePhotoCanceled()),
                () => _safeViewModelNotification.NotifyViewModel(() => ViewModel.TakePhotoPermissionDenied()),
                () => _safeViewModelNotification.NotifyViewModel(() => ViewModel.TakePhotoPermissionCannotBeGranted()),
                exception => _safeViewModelNotification.NotifyViewModel(() => ViewModel?.TakePhotoException(exception)));
        }

        private async void TakePhoto(
            Action<byte[]> onTakenPhoto,
            Action onCanceled,
            Action onPermissionDenied,
            Action onPermissionCannotBeGranted,
            Action<Exception> onException)
        {
            // The capture is wrapped in the callback for granted permission, so TakeImage is
            // reached only if the checker invokes it; the checker receives the same onException as
            // the capture, so both report through TakePhotoException.
            await _cameraPermissionChecker.CheckAndRequestPermissionAsync(
                () => TakePhotoWithoutPermissionCheck(onTakenPhoto, onCanceled, onException),
                onPermissionDenied,
                onPermissionCannotBeGranted,
                onException);
        }

        private async void TakePhotoWithoutPermissionCheck(Action<byte[]> onTakenPhoto, Action onCanceled, Action<Exception> onException)
        {
            // CancelTakeImage is always called before TakeImage, so each request begins with a
            // cancel on the service.
            _takeImageService.CancelTakeImage();
            await _takeImageService.TakeImage().HandleTask(onTakenPhoto, onCanceled, onException);
        }
    }
}
