/*
 * Backs the page that creates one new seal check record. On the first NavigatingTo it builds a
 * record through the factory, fills the device-type picker and recent locations, then takes the
 * image from the "image" navigation parameter or raises TakePhoto so the view captures one. The
 * view reports the outcome through the public photo callbacks, and each of them clears IsBusy.
 * Rotation runs on a worker thread and writes the result back into the record. Accept fixes the
 * device designation from the picker, stores the record through the add service and navigates
 * back.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.DeviceAppEvo.SealCheckServices.Contracts;
using Dorrivan.DeviceAppEvo.Views.BarColor;
using Dorrivan.DeviceAppEvo.Views.SealCheck.ImageProcessor;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Prism.AppModel;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.SealCheck
{
    /// <summary>
    /// The model fields live in the SealCheck instance; the view model forwards them and raises
    /// change notifications, since the model itself raises none here.
    /// </summary>
    public class SealCheckAddPageViewModel : ViewModelBase, ITakePhotoViewModel
    {
        public SealCheckAddPageViewModel(
            IImageProcessor imageProcessor,
            INavigationService navigationService,
            IStringLocalizer stringLocalizer,
            IAddSealCheckService addSealCheckService,
            IGetSealCheckService getSealCheckService,
            ISealCheckFactory sealCheckFactory,
            IUserDialogs userDialogs,
            IDeviceService deviceService,
            IBarStateService barStateService,
            ITimestampProvider timestampProvider) : base(navigationService, stringLocalizer, userDialogs)
        {
            _addSealCheckService = addSealCheckService;
            _getSealCheckService = getSealCheckService;
            _sealCheckFactory = sealCheckFactory;
            _deviceService = deviceService;
            _barStateService = barStateService;
            _timestampProvider = timestampProvider;

            _imageProcessor = imageProcessor;

            // Runs in the constructor, after the base constructor, so the localizer indexer is
            // usable and _deviceTypes is filled before any navigation calls IsSpecificDeviceType.
            InitializeDeviceTypes();

            // The handler returns early once a record exists, so coming back from the ImageView
            // page keeps the record being edited.
            NavigatingTo += OnNavigatingTo;
        }

        /// <summary>
        /// Raised when a photo is needed; the result comes back through OnTakenPhoto or one of the
        /// TakePhoto callbacks.
        /// </summary>
        public event Action TakePhoto;

        public Command AcceptCommand { get; private set; }
        /// <summary>
        /// While no record exists, reads give null and writes are dropped.
        /// </summary>
        public string DeviceDesignation
        {
            get { return SealCheck?.DeviceDesignation; }
            set
            {
                if (SealCheck == null)
                {
                    return;
                }

                SealCheck.DeviceDesignation = value;
                RaisePropertyChanged(nameof(DeviceDesignation));
            }
        }

        public string[] DeviceTypes
        {
            get { return _deviceTypes; }
            set { SetProperty(ref _deviceTypes, value); }
        }

        public Command ImageClickedCommand { get; private set; }
        /// <summary>
        /// Each read builds a new source over the stored bytes, and the factory lambda creates a
        /// fresh MemoryStream every time the image is loaded, so the data can be read again.
        /// </summary>
        public ImageSource ImageSource
        {
            get
            {
                if (_sealCheck?.ImageSource == null)
                {
                    return null;
                }

                return ImageSource.FromStream(() => new System.IO.MemoryStream(_sealCheck.ImageSource));
            }
        }

        public string[] LatestLocations
        {
            get { return _latestLocations; }
            set { SetProperty(ref _latestLocations, value); }
        }

        /// <summary>
        /// Null values are dropped, so the record keeps its last location when a control writes
        /// null.
        /// </summary>
        public string Location
        {
            get { return SealCheck?.Location; }
            set
            {
                if (SealCheck == null
                    || value == null)
                {
                    return;
                }

                SealCheck.Location = value;
                RaisePropertyChanged(nameof(Location));
            }
        }

        public Command RotateClockwiseCommand { get; private set; }
        public Command RotateCounterClockwiseCommand { get; private set; }
        public bool RotationWasExecuted
        {
            get { return _rotationWasExecuted; }
            set { SetProperty(ref _rotationWasExecuted, value); }
        }

        /// <summary>
        /// Reads give DateTime.MinValue while no record exists.
        /// </summary>
        public DateTime DateCreated
        {
            get
            {
                return SealCheck?.DateCreated ?? DateTime.MinValue;
            }

            set
            {
                if (SealCheck != null)
                {
                    SealCheck.DateCreated = value;
                    RaisePropertyChanged(nameof(DateCreated));
                    RaisePropertyChanged(nameof(DateCreatedDisplay));
                }
            }
        }

        /// <summary>
        /// Read anew on each access, so the date picker's upper limit is the current local time.
        /// </summary>
        public DateTime DateCreatedMaximum
        {
            get
            {
                return DateTime.Now;
            }
        }

        public string DateCreatedDisplay
        {
            get { return SealCheck?.DateCreatedDisplay; }
        }

        public string DateRecordedDisplay
        {
            get { return SealCheck?.DateRecordedDisplay; }
        }

        /// <summary>
        /// The date and image properties read through the record, so replacing it raises their
        /// notifications too; DeviceDesignation is raised separately in OnNavigatingTo.
        /// </summary>
        public Core.SealCheck SealCheck
        {
            get { return _sealCheck; }
            private set
            {
                SetProperty(ref _sealCheck, value);
                RaisePropertyChanged(nameof(ImageSource));
                RaisePropertyChanged(nameof(DateCreated));
                RaisePropertyChanged(nameof(DateCreatedDisplay));
                RaisePropertyChanged(nameof(DateRecordedDisplay));
            }
        }

        /// <summary>
        /// A fixed model hides the designation field. Choosing Other shows it and clears a
        /// designation that still equals one of the picker entries. For example, after a fixed
        /// model name was copied in, switching to Other leaves the free-text field empty.
        /// </summary>
        public string SelectedDeviceType
        {
            get { return _deviceType; }
            set
            {
                SetProperty(ref _deviceType, value);
                CheckSelectedDeviceType(
                    () =>
                    {
                        ShowDeviceDesignation = false;
                    },
                    () =>
                    {
                        if (IsSpecificDeviceType(DeviceDesignation))
                        {
                            DeviceDesignation = string.Empty;
                        }

                        ShowDeviceDesignation = true;
                    }
                );
            }
        }

        public Command SelectImageCommand { get; private set; }

        public bool ShowDeviceDesignation
        {
            get { return _showDeviceDesignation; }
            set { SetProperty(ref _showDeviceDesignation, value); }
        }

        /// <summary>
        /// On Android a black-masked loading dialog covers the page; on other platforms an in-page
        /// indicator is shown and the bar color changes.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }

            private set
            {
                if (_deviceService.RuntimePlatform == RuntimePlatform.Android)
                {
                    if (value)
                    {
                        UserDialogs.ShowLoading(string.Empty, MaskType.Black);
                    }
                    else
                    {
                        UserDialogs.HideLoading();
                    }
                }
                else
                {
                    ShowInPageActivityIndicator = value;
                }

                SetProperty(ref _isBusy, value);
            }
        }

        /// <summary>
        /// Also switches the bar color between the Busy and Default states.
        /// </summary>
        public bool ShowInPageActivityIndicator
        {
            get { return _showInPageActivityIndicator; }
            set
            {
                SetProperty(ref _showInPageActivityIndicator, value);

                _barStateService.SetBarColor(value ? BarState.Busy : BarState.Default);
            }
        }

        private bool HasSealCheck
        {
            get { return SealCheck != null; }
        }

        public void TakePhotoException(Exception e)
        {
            IsBusy = false;
            HandleException(e);
        }

        /// <summary>
        /// The recorded time is stamped before the image is stored, so it reflects the moment the
        /// photo was taken.
        /// </summary>
        public void OnTakenPhoto(byte[] imageData)
        {
            IsBusy = false;

            UpdateDateRecorded();
            SetImageData(imageData);
        }

        public void TakePhotoCanceled()
        {
            IsBusy = false;
        }

        public void TakePhotoPermissionDenied()
        {
            IsBusy = false;
            UserDialogs.Toast(this["Toast_CameraPermissionNotGranted"], TimeSpan.FromSeconds(2));
        }

        public void TakePhotoPermissionCannotBeGranted()
        {
            IsBusy = false;
            UserDialogs.Alert(this["RequestPermissionsFromSettings_Camera"]);
        }

        /// <summary>
        /// Both rotate commands share OnRotate and differ only in the direction they pass.
        /// </summary>
        protected override void InitializeCommands()
        {
            AcceptCommand = new Command(OnAccept);
            SelectImageCommand = new Command(OnSelectImage);
            RotateCounterClockwiseCommand = new Command(() =>
            {
                OnRotate(RotationDirection.CounterClockwise);
            });
            RotateClockwiseCommand = new Command(() =>
            {
                OnRotate(RotationDirection.Clockwise);
            });
            ImageClickedCommand = new Command(OnImageClicked);
        }

        private void InvokeTakePhoto()
        {
            TakePhoto?.Invoke();
        }

        /// <summary>
        /// The record must be set before UpdateSelectedDeviceType, which reads DeviceDesignation
        /// from it. When no "image" parameter is present, IsBusy stays true until a photo callback
        /// clears it.
        /// </summary>
        private void OnNavigatingTo(INavigationParameters parameters)
        {
            if (HasSealCheck)
            {
                return;
            }

            IsBusy = true;
            SealCheck = _sealCheckFactory.CreateSealCheck();
            UpdateSelectedDeviceType();
            RaisePropertyChanged(nameof(DeviceDesignation));
            UpdateLatestLocations();

            if (parameters.TryGetValue("image", out byte[] imageData))
            {
                SetImageData(imageData);
                IsBusy = false;
            }
            else
            {
                InvokeTakePhoto();
            }
        }

        /// <summary>
        /// With a fixed model selected, its name becomes the designation; with Other, the typed
        /// text is kept. With nothing selected, IsDeviceTypeOtherSelected returns false, so the
        /// first branch writes the null SelectedDeviceType into the record.
        /// </summary>
        private void OnAccept()
        {
            CheckSelectedDeviceType(
                () => { SealCheck.DeviceDesignation = SelectedDeviceType; },
                () => { }
            );

            _addSealCheckService.AddSealCheck(SealCheck);
            UserDialogs.Toast(this["SealCheckAddedMessage"],
                TimeSpan.FromSeconds(2));

            // The "update=true" query-style parameter is passed to the previous page on return.
            GoBackAsync(new NavigationParameters("update=true"));
        }

        private void OnSelectImage()
        {
            IsBusy = true;
            InvokeTakePhoto();
        }

        /// <summary>
        /// The rotation runs on the thread pool; the awaited result is stored, flags are set and
        /// busy is cleared after it completes. RotationWasExecuted is never reset here.
        /// </summary>
        private async void OnRotate(RotationDirection direction)
        {
            IsBusy = true;

            byte[] result = await Task.Run(() =>
            {
                return _imageProcessor.Rotate(SealCheck.ImageSource, direction);
            });

            SetImageData(result);

            RotationWasExecuted = true;

            IsBusy = false;
        }

        /// <summary>
        /// Passes the already built ImageSource and the localized title to the ImageView page.
        /// </summary>
        private void OnImageClicked()
        {
            NavigationParameters parameters = new NavigationParameters
            {
                {"Title", this["SealCheckAddTitle"]},
                {"ImageSource", ImageSource}
            };

            NavigateAsync("ImageView", parameters);
        }

        /// <summary>
        /// Requires a record; it is only called after OnNavigatingTo created one.
        /// </summary>
        private void SetImageData(byte[] data)
        {
            SealCheck.ImageSource = data;
            RaisePropertyChanged(nameof(ImageSource));
        }

        private void HandleException(Exception exception)
        {
        }

        /// <summary>
        /// A localization key. The picker holds its translated text, and comparisons use that text
        /// too.
        /// </summary>
        public const string TEXT_KEY_OTHER_DEVICE_TYPE = "DeviceTypeOther";

        /// <summary>
        /// Three fixed model names, followed by the localized Other label as the last entry.
        /// </summary>
        private void InitializeDeviceTypes()
        {
            _deviceTypes = new[]
            {
                "MELAseal 100+",
                "MELAseal 200",
                "MELAseal Pro",
                this[TEXT_KEY_OTHER_DEVICE_TYPE]
            };
        }

        /// <summary>
        /// Only an exact match with the Other label counts as other; every other value, including
        /// none, takes the specific branch.
        /// </summary>
        private void CheckSelectedDeviceType(Action onSpecificTypeSelected, Action onOtherSelected)
        {
            if (IsDeviceTypeOtherSelected())
            {
                onOtherSelected();
            }
            else
            {
                onSpecificTypeSelected();
            }
        }

        /// <summary>
        /// An empty designation leaves the picker unset. A designation equal to a picker entry
        /// selects that entry. Any other text selects Other, and the SelectedDeviceType setter then
        /// keeps the text and shows the field.
        /// </summary>
        private void UpdateSelectedDeviceType()
        {
            if (IsDeviceDesignationEmpty())
            {
                return;
            }

            if (IsSpecificDeviceType(DeviceDesignation))
            {
                SelectedDeviceType = DeviceDesignation;
            }
            else
            {
                SelectedDeviceType = this[TEXT_KEY_OTHER_DEVICE_TYPE];
            }
        }

        private void UpdateLatestLocations()
        {
            LatestLocations = _getSealCheckService.GetLatestSealCheckLocations();
        }

        /// <summary>
        /// Notifies only the display string, since DateRecorded has no view-model property.
        /// </summary>
        private void UpdateDateRecorded()
        {
            SealCheck.DateRecorded = _timestampProvider.GetTimestamp();
            RaisePropertyChanged(nameof(DateRecordedDisplay));
        }

        private bool IsDeviceDesignationEmpty()
        {
            return string.IsNullOrWhiteSpace(DeviceDesignation);
        }

        /// <summary>
        /// Compares against the current localized label with an ordinal, case-sensitive Equals.
        /// </summary>
        private bool IsDeviceTypeOtherSelected()
        {
            if (string.IsNullOrWhiteSpace(SelectedDeviceType))
            {
                return false;
            }

            string other = this[TEXT_KEY_OTHER_DEVICE_TYPE];
            return SelectedDeviceType.Equals(other);
        }

        /// <summary>
        /// Exact, case-sensitive Linq Contains over the picker entries, so the Other label itself
        /// also counts as a match.
        /// </summary>
        private bool IsSpecificDeviceType(string designation)
        {
            return _deviceTypes.Contains(designation);
        }

        private readonly IAddSealCheckService _addSealCheckService;
        private readonly IGetSealCheckService _getSealCheckService;
        private readonly IImageProcessor _imageProcessor;
        private readonly ISealCheckFactory _sealCheckFactory;
        private readonly IDeviceService _deviceService;
        private readonly IBarStateService _barStateService;
        private readonly ITimestampProvider _timestampProvider;
        /// <summary>
        /// Backs SelectedDeviceType and holds the picker's displayed text, not the key.
        /// </summary>
        private string _deviceType;
        private string[] _deviceTypes;
        private bool _isBusy;
        private string[] _latestLocations;
        private bool _rotationWasExecuted;
        private Core.SealCheck _sealCheck;
        private bool _showDeviceDesignation;
        private bool _showInPageActivityIndicator;
    }
}
