/*
 * Shows one seal check that arrives through navigation parameters, and offers commands to share
 * it, delete it after confirmation, or open its image in a separate view. The constructor
 * subscribes to NavigatingTo, whose handler fills SealCheck; that setter also announces a change
 * to ImageSource, which is derived from the seal check's stored image bytes. The commands are
 * created in the InitializeCommands override.
 */
using System;
using System.IO;
using Acr.UserDialogs;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Export.Contracts;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.DeviceAppEvo.SealCheckServices.Contracts;
using Dorrivan.DeviceAppEvo.Views.Dialogs;
using Dorrivan.Libs.App.Globalization.Contracts;
using Prism.Navigation;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.SealCheck {
    public class SealCheckDetailPageViewModel : ViewModelBase {
        private readonly IShareSealCheckService _shareSealCheckService;
        private readonly IDeleteSealCheckService _deleteSealCheckService;
        private readonly IDialogs _dialogs;
        private Core.SealCheck _sealCheck;

        public SealCheckDetailPageViewModel(
            INavigationService navigationService,
            IStringLocalizer stringLocalizer,
            IUserDialogs userDialogs,
            IShareSealCheckService shareSealCheckService,
            IDeleteSealCheckService deleteSealCheckService,
            IDialogs dialogs
        ) : base(navigationService, stringLocalizer, userDialogs) {
            _shareSealCheckService = shareSealCheckService;
            _deleteSealCheckService = deleteSealCheckService;
            _dialogs = dialogs;

            NavigatingTo += OnNavigatingTo;
        }

        public Core.SealCheck SealCheck {
            get => _sealCheck;
            private set {
                SetProperty(ref _sealCheck, value);
                // ImageSource has no backing field and is computed from _sealCheck, so bindings
                // must be told it changed whenever the seal check is replaced.
                RaisePropertyChanged(nameof(ImageSource));
            }
        }

        public ImageSource ImageSource {
            get {
                if (_sealCheck?.ImageSource == null) {
                    return null;
                }

                // The factory opens a new MemoryStream over the bytes on each call, so the image
                // can be loaded more than once; missing bytes or no seal check give null instead.
                return ImageSource.FromStream(() => new MemoryStream(_sealCheck.ImageSource));
            }
        }

        public Command ShareCommand { get; set; }
        public Command DeleteCommand { get; set; }
        public Command ImageClickedCommand { get; set; }

        protected override void InitializeCommands() {
            ShareCommand = new Command(OnShare);
            DeleteCommand = new Command(OnDelete);
            ImageClickedCommand = new Command(OnImageClicked);
        }

        private void OnShare() {
            try {
                // The current seal check is wrapped in a one-element array, and the subject text
                // is looked up by key through the base class indexer.
                _shareSealCheckService.ShareSealCheck(new[] { SealCheck }, this["ShareSealCheckSubject"], null);
            } catch (Exception) {
            }
        }

        private async void OnDelete() {
            try {
                var confirmationResult = await _dialogs.ConfirmSealCheckDeletionAsync(SealCheck);
                // Declining the dialog returns before anything is deleted or any navigation
                // happens.
                if (!confirmationResult) {
                    return;
                }

                _deleteSealCheckService.DeleteSealCheck(SealCheck);

                // The absolute path rebuilds the navigation stack down to the list page and passes
                // update=true as a query parameter.
                await NavigateAsync(@"/MenuViewWrapper/NavigationRootPage/SealCheckListPage?update=true");
            } catch (Exception) {
            }
        }

        private void OnNavigatingTo(INavigationParameters parameters) {
            // If the parameter is absent, SealCheck keeps its current value.
            if (parameters.TryGetValue<Core.SealCheck>(nameof(SealCheck), out var sealCheck)) {
                SealCheck = sealCheck;
            }
        }

        private void OnImageClicked() {
            var navigationParameters = new NavigationParameters {
                {"Title", this["SealCheckTitle"]},
                {nameof(ImageSource), ImageSource}
            };

            NavigateAsync(@"ImageView", navigationParameters);
        }
    }
}
