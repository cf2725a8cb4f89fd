/*
 * Backs a settings screen by mirroring a Core.Settings object into bindable properties and handing
 * all storage, authentication, locale and backup work to listeners of its events, which answer
 * through the public On… callbacks. Navigating to the page raises LoadSettings, GetLocale,
 * CheckAuthenticationStatus and CheckiCloudAvailability. OnLoadedSettings then copies the loaded
 * values into the properties with saving suspended. After that, each toggle builds a new Settings
 * from the stored one plus the current property values and raises SaveSettings. A backup first
 * shows a loading dialog, which is swapped for a progress dialog once real progress arrives, and
 * the finish, error and cancel callbacks dismiss whichever dialogs are open.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.DeviceAppEvo.Views.Settings.RestoreBackup;
using Dorrivan.DeviceAppEvo.Views.Support.Contacts;
using Dorrivan.Libs.App.Backup.Contracts;
using Dorrivan.Libs.App.Extensions;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.PlatformValues.Contracts;
using Prism.Navigation;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Settings
{
    /// <summary>
    /// Implements the authentication and iCloud view-model contracts, so the hosting page can drive
    /// it through those interfaces as well as through the events below.
    /// </summary>
    public class SettingsPageViewModel : ViewModelBase, IAuthenticationViewModel, IiCloudBackupViewModel
    {
        private readonly IPlatformValues _platformValues;
        private string _displayedContactValue;
        private string _googleDriveActionText;
        private bool _hasFinishedQuickStart;
        private bool _isiCloudAvailable;
        private bool _isLoggedIn;
        private bool _showHelpForPremium;
        private bool _showHelpForMelatherm;
        private bool _showHelpForMelaview;
        private string _localeName;
        private bool _notificationsEnabled;
        private bool _showOnboarding;
        private bool _enableCrashLog;
        /// <summary>
        /// Determinate dialog created on the first nonzero progress report; null whenever no
        /// progress dialog is on screen.
        /// </summary>
        private IProgressDialog _progressDialog;
        private bool _preventDeviceSleepMode;
        /// <summary>
        /// Counts taps on the version label; ShouldSwitchDemoMode compares it with 5 and resets it
        /// to 0 after prompting.
        /// </summary>
        private int _tapsOnVersionString;
        /// <summary>
        /// Indeterminate dialog shown while a backup starts or a cancel is pending; null when
        /// nothing is shown.
        /// </summary>
        private IProgressDialog _loadingDialog;
        /// <summary>
        /// Last settings received through OnLoadedSettings; UpdateSettings and OnForgetMelaviewIp
        /// build every save from it, so fields the page does not mirror are carried over from here.
        /// </summary>
        private Core.Settings _settings = new Core.Settings();
        /// <summary>
        /// False only while UpdateFromSettings pushes loaded values into the properties, so those
        /// assignments are not echoed back as saves.
        /// </summary>
        private bool _shouldSaveSettings = true;


        /// <summary>
        /// The navigation handlers are what start the whole load cycle, so both subscriptions are
        /// required.
        /// </summary>
        public SettingsPageViewModel(INavigationService navigationService, IStringLocalizer stringLocalizer,
            IUserDialogs userDialogs, IPlatformValues platformValues)
            : base(navigationService, stringLocalizer, userDialogs)
        {
            _platformValues = platformValues;
            NavigatingTo += OnNavigatingTo;
            NavigatedTo += OnNavigatedTo;
        }


        public event Action Authenticate;

        public event Action CheckAuthenticationStatus;

        public event Action CheckiCloudAvailability;

        public event Action CreateLocalBackup;


        public event Action CreateGoogleDriveBackup;


        public event Action CancelGoogleDriveBackup;

        public event Action GetLocale;

        public event Action iCloudBackup;

        public event Action LoadSettings;

        public event Action LogOut;

        /// <summary>
        /// Receives the object built by CopyTo with the page's values applied; _settings itself is
        /// only replaced when the listener calls OnLoadedSettings again.
        /// </summary>
        public event Action<Core.Settings> SaveSettings;


        public event Action SwitchDemoMode;


        public Command BackupCommand { get; private set; }


        public Command ContactCommand { get; private set; }


        public Command LicensesCommand { get; private set; }


        public string DisplayedContactValue
        {
            get => _displayedContactValue;
            private set => SetProperty(ref _displayedContactValue, value);
        }

        public string GoogleDriveActionText
        {
            get => _googleDriveActionText;
            private set => SetProperty(ref _googleDriveActionText, value);
        }


        /// <summary>
        /// This setter and the other bool setters that call UpdateSettings persist every change at
        /// once, but only outside UpdateFromSettings.
        /// </summary>
        public bool HasFinishedQuickStart
        {
            get => _hasFinishedQuickStart;
            set
            {
                SetProperty(ref _hasFinishedQuickStart, value);
                UpdateSettings();
            }
        }

        public bool PreventDeviceSleepMode
        {
            get => _preventDeviceSleepMode;
            set
            {
                SetProperty(ref _preventDeviceSleepMode, value);
                UpdateSettings();
            }
        }

        /// <summary>
        /// The three ShowHelpFor… properties are the inverse of the Disable…ConnectivityHelp flags
        /// they are stored in.
        /// </summary>
        public bool ShowHelpForMelatherm
        {
            get => _showHelpForMelatherm;
            set
            {
                SetProperty(ref _showHelpForMelatherm, value);
                UpdateSettings();
            }
        }

        public bool ShowHelpForPremium
        {
            get => _showHelpForPremium;
            set
            {
                SetProperty(ref _showHelpForPremium, value);
                UpdateSettings();
            }
        }

        public bool ShowHelpForMelaview
        {
            get => _showHelpForMelaview;
            set
            {
                SetProperty(ref _showHelpForMelaview, value);
                UpdateSettings();
            }
        }

        public bool EnableCrashLog
        {
            get => _enableCrashLog;
            set
            {
                SetProperty(ref _enableCrashLog, value);
                UpdateSettings();
            }
        }

        public Command ForgetMelaviewIpCommand { get; set; }


        public Command iCloudBackupCommand { get; private set; }


        public Command iCloudRestoreCommand { get; private set; }


        public Command ImprintCommand { get; private set; }


        public bool IsiCloudAvailable
        {
            get => _isiCloudAvailable;
            set => SetProperty(ref _isiCloudAvailable, value);
        }

        public bool IsLoggedIn
        {
            get => _isLoggedIn;
            private set
            {
                SetProperty(ref _isLoggedIn, value);
                // Runs on every assignment, including an unchanged value, so the login button text
                // always matches the current state.
                GoogleDriveActionText = IsLoggedIn ? this["GoogleLogOut"] : this["GoogleLogIn"];
            }
        }


        public Command LocalBackupCommand { get; private set; }


        public Command VersionTappedCommand { get; private set; }


        public string LocaleName
        {
            get => _localeName;
            private set => SetProperty(ref _localeName, value);
        }


        public Command LocalRestoreCommand { get; private set; }


        public Command LoginCommand { get; private set; }


        public bool NotificationsEnabled
        {
            get => _notificationsEnabled;
            set
            {
                SetProperty(ref _notificationsEnabled, value);
                UpdateSettings();
            }
        }

        public Command RestoreCommand { get; private set; }


        public Command SelectLanguageCommand { get; private set; }


        public Command SelectServiceContactCommand { get; private set; }

        public bool ShowOnboarding
        {
            get => _showOnboarding;
            set
            {
                SetProperty(ref _showOnboarding, value);
                UpdateSettings();
            }
        }


        /// <summary>
        /// Computed on each read and never announced through SetProperty, so it reflects the
        /// localizer and version only at binding time.
        /// </summary>
        public string VersionText
        {
            get
            {
                var label = this["Version"];
                var version = _platformValues.GetVersion();
                return label + " " + version;
            }
        }

        public void OnAuthenticationChanged(bool isAuthenticated)
        {
            IsLoggedIn = isAuthenticated;
        }


        public void OnCreateBackupFinished()
        {
            DismissDialogs();
            UserDialogs.Toast(this["BackupSuccessful"], TimeSpan.FromSeconds(2));
        }


        public void OnHasLocale(Locale locale)
        {
            LocaleName = locale.Name;
        }


        public void OnLoadedSettings(Core.Settings settings)
        {
            UpdateFromSettings(settings);
        }


        public void OnUpdateiCloudAvailability(bool isAvailable)
        {
            IsiCloudAvailable = isAvailable;
        }


        /// <summary>
        /// Reports below double.Epsilon, such as 0, are ignored, so the loading dialog stays until
        /// real progress exists. Otherwise the loading dialog is closed and a progress dialog is
        /// created if none exists yet; repeated reports only update the percentage.
        /// </summary>
        public void OnBackupProgressUpdated(double progress)
        {
            if (progress < double.Epsilon)
            {
                return;
            }

            DismissLoadingDialog();
            CreateProgressDialog();
            UpdateProgressDialog(progress);
        }


        public void OnBackupError(BackupError error)
        {
            DismissDialogs();

            // The localization key joins the enum name and value, so each BackupError member needs
            // an entry of the form "BackupError_<member>".
            UserDialogs.Alert(this[$"{nameof(BackupError)}_{error}"]);
        }


        public void OnBackupCanceled()
        {
            DismissDialogs();
            UserDialogs.Toast(this["Cancelled"]);
        }

        /// <summary>
        /// Each command wraps a private handler below; the get-only command properties are assigned
        /// only here.
        /// </summary>
        protected override void InitializeCommands()
        {
            SelectServiceContactCommand = new Command(OnSelectServiceContact);
            SelectLanguageCommand = new Command(OnSelectLanguage);
            ImprintCommand = new Command(OnImprint);
            ContactCommand = new Command(OnContact);
            ForgetMelaviewIpCommand = new Command(OnForgetMelaviewIp);
            LocalBackupCommand = new Command(OnLocalBackup);
            LocalRestoreCommand = new Command(OnLocalRestore);
            LoginCommand = new Command(OnLogin);
            BackupCommand = new Command(OnGoogleDriveBackup);
            RestoreCommand = new Command(OnGoogleDriveRestore);
            iCloudBackupCommand = new Command(OniCloudBackup);
            iCloudRestoreCommand = new Command(OniCloudRestore);
            LicensesCommand = new Command(OnLicenses);
            VersionTappedCommand = new Command(OnVersionTapped);
        }

        protected virtual void OnAuthenticate()
        {
            Authenticate?.Invoke();
        }

        protected virtual void OnCheckAuthenticationStatus()
        {
            CheckAuthenticationStatus?.Invoke();
        }

        protected virtual void OnCheckiCloudAvailability()
        {
            CheckiCloudAvailability?.Invoke();
        }

        protected virtual void OnCreateLocalBackup()
        {
            CreateLocalBackup?.Invoke();
        }

        protected virtual void InvokeCreateGoogleDriveBackup()
        {
            CreateGoogleDriveBackup?.Invoke();
        }

        protected virtual void OnGetLocale()
        {
            GetLocale?.Invoke();
        }

        protected virtual void OnLoadSettings()
        {
            LoadSettings?.Invoke();
        }

        protected virtual void OnLogOut()
        {
            LogOut?.Invoke();
        }

        protected virtual void OnSaveSettings(Core.Settings settings)
        {
            SaveSettings?.Invoke(settings);
        }

        /// <summary>
        /// Delegates the display text to ContactViewModel so the settings page and the contact
        /// pages format a contact the same way.
        /// </summary>
        private string FormatServiceContact(Core.Settings settings)
        {
            var viewModel =
                new ContactViewModel(settings.ServiceContact);

            return viewModel.DisplayName;
        }

        private void DismissDialogs()
        {
            DismissLoadingDialog();
            DismissProgressDialog();
        }

        private void DismissProgressDialog()
        {
            if (_progressDialog == null)
            {
                return;
            }

            // Clearing the field after Hide lets the next progress report create a fresh dialog.
            _progressDialog.Hide();
            _progressDialog = null;
        }

        private void DismissLoadingDialog()
        {
            if (_loadingDialog == null)
            {
                return;
            }

            _loadingDialog.Hide();
            _loadingDialog = null;
        }

        private void CreateProgressDialog()
        {
            if (_progressDialog == null)
            {
                // The cancel action is InvokeCancelGoogleDriveBackup no matter which backup
                // reported the progress.
                _progressDialog =
                    UserDialogs.Progress(this["Saving"] + "...", InvokeCancelGoogleDriveBackup, this["Cancel"], true,
                        default(MaskType));
            }
        }

        private void OnLicenses()
        {
            NavigateAsync("LicensesPage");
        }

        /// <summary>
        /// Each tap is counted before the check, so the fifth tap is the one that prompts.
        /// </summary>
        private async void OnVersionTapped()
        {
            RegisterTapOnVersion();

            if (await ShouldSwitchDemoMode())
            {
                InvokeSwitchDemoMode();
            }
        }

        /// <summary>
        /// Trace: taps 1 to 4 return false and keep the count. At tap 5 the user is asked; Yes
        /// resets the count to 0 and returns true, and No also resets it to 0 but returns false, so
        /// another five taps are needed.
        /// </summary>
        private async Task<bool> ShouldSwitchDemoMode()
        {
            var shouldSwitchDemoMode = _tapsOnVersionString == 5;

            if (shouldSwitchDemoMode)
            {
                var configuration = new ConfirmConfig
                {
                    Message = this["PromptSwitchDemoMode"],
                    OkText = this["Yes"],
                    CancelText = this["No"]
                };

                shouldSwitchDemoMode = await UserDialogs.ConfirmAsync(configuration);
            }

            if (shouldSwitchDemoMode)
            {
                _tapsOnVersionString = 0;
                return true;
            }

            if (_tapsOnVersionString == 5)
            {
                _tapsOnVersionString = 0;
                return false;
            }

            return false;
        }

        private void RegisterTapOnVersion()
        {
            _tapsOnVersionString++;
        }

        private void UpdateProgressDialog(double progress)
        {
            if (_progressDialog != null)
            {
                // Progress is treated as a fraction: 0.42 becomes 42, and the cast truncates, so
                // 0.999 shows 99.
                _progressDialog.PercentComplete = (int)(progress * 100);
            }
        }

        /// <summary>
        /// A null settings object or a missing contact both fall back to the localized "Select"
        /// prompt.
        /// </summary>
        private string GetDisplayedContactValue(Core.Settings settings)
        {
            if (HasValidServiceContact(settings))
            {
                return FormatServiceContact(settings);
            }

            return this["Select"];
        }

        private bool HasValidServiceContact(Core.Settings settings)
        {
            return settings?.ServiceContact != null;
        }

        private void InvokeSwitchDemoMode()
        {
            SwitchDemoMode?.Invoke();
        }

        private void OnGoogleDriveBackup()
        {
            // Unlike the local and iCloud backups, this loading dialog offers a cancel button
            // wired to the Google Drive cancel path.
            _loadingDialog = UserDialogs.Loading(this["Saving"] + "...", InvokeCancelGoogleDriveBackup,
                this["Cancel"], true, default(MaskType));
            InvokeCreateGoogleDriveBackup();
        }


        private void OnContact()
        {
            NavigateAsync("ContactPage");
        }

        private void OnForgetMelaviewIp()
        {
            // Uses the same guard as UpdateSettings, so nothing is saved while loaded values are
            // being applied.
            if (_shouldSaveSettings && _settings != null)
            {
                var newSettings = _settings.CopyTo<Core.Settings>();
                newSettings.MelaviewIpAddress = null;
                OnSaveSettings(newSettings);
                // The toast text is a fixed string and is not looked up through the localizer.
                UserDialogs.Toast("MELAview-IP entfernt", TimeSpan.FromSeconds(2));
            }
        }

        private void OniCloudBackup()
        {
            // No cancel action or cancel text is given, so this dialog can only be closed by a
            // later callback.
            _loadingDialog = UserDialogs.Loading(this["Saving"] + "...", null, null, true, default(MaskType));
            iCloudBackup?.Invoke();
        }


        private void OniCloudRestore()
        {
            RestoreFromSource(RestoreBackup.RestoreSource.iCloud);
        }


        private void OnLocalRestore()
        {
            RestoreFromSource(RestoreBackup.RestoreSource.Local);
        }


        private void OnGoogleDriveRestore()
        {
            RestoreFromSource(RestoreBackup.RestoreSource.GoogleDrive);
        }

        private void RestoreFromSource(RestoreSource restoreSource)
        {
            var viewName = nameof(RestoreBackupPage);
            // The restore page receives the source under the key "source".
            var parameters = new NavigationParameters { { "source", restoreSource } };

            NavigateAsync(viewName, parameters);
        }


        private void OnImprint()
        {
            NavigateAsync("ImprintPage");
        }


        private void OnLocalBackup()
        {
            _loadingDialog = UserDialogs.Loading(this["Saving"] + "...", null, null, true, default(MaskType));

            OnCreateLocalBackup();
        }

        private void InvokeCancelGoogleDriveBackup()
        {
            // Both dialogs are closed first. An untitled loading dialog then covers the screen
            // until the listener reports through OnBackupCanceled or OnBackupError, which close
            // it.
            DismissDialogs();
            _loadingDialog = UserDialogs.Loading(string.Empty, null, string.Empty, true, null);
            CancelGoogleDriveBackup?.Invoke();
        }


        /// <summary>
        /// One button serves both actions; the current IsLoggedIn state decides whether it starts
        /// authentication or logs out.
        /// </summary>
        private void OnLogin()
        {
            if (!IsLoggedIn)
            {
                OnAuthenticate();
            }
            else
            {
                OnLogOut();
            }
        }

        /// <summary>
        /// Settings are requested a second time here, so values changed while away from the page,
        /// for example by a restore, show up on return.
        /// </summary>
        private void OnNavigatedTo(INavigationParameters navigationParameters)
        {
            ShowRestoreSuccessMessage(navigationParameters);
            OnLoadSettings();
        }

        /// <summary>
        /// async void: the toast is started without waiting, and the "Restored" key only needs to
        /// be present, not to hold any particular value.
        /// </summary>
        private async void ShowRestoreSuccessMessage(INavigationParameters navigationParameters)
        {
            if (navigationParameters.ContainsKey("Restored"))
            {
                await UserDialogs.ToastDelayed(this["RestoreSuccessful"], 500);
            }
        }

        private void OnNavigatingTo(INavigationParameters parameters)
        {
            // Resetting to false makes the button read "log in" until the answer to
            // CheckAuthenticationStatus arrives through OnAuthenticationChanged.
            IsLoggedIn = false;
            OnLoadSettings();
            OnGetLocale();
            OnCheckAuthenticationStatus();
            OnCheckiCloudAvailability();
        }


        private void OnSelectLanguage()
        {
            NavigateAsync("SelectLanguagePage");
        }


        /// <summary>
        /// With a stored contact, the detail page opens with it under the key "Contact"; without
        /// one, the contact list opens so the user can choose one.
        /// </summary>
        private void OnSelectServiceContact()
        {
            if (_settings?.ServiceContact != null)
            {
                var viewName = nameof(DisplayServiceContact.DisplayServiceContactPage);
                var parameters = new NavigationParameters { { "Contact", _settings.ServiceContact } };

                NavigateAsync(viewName, parameters);
            }
            else
            {
                NavigateAsync(nameof(ListContacts.ListContactsPage));
            }
        }

        private void ResumeSaveSettings()
        {
            _shouldSaveSettings = true;
        }

        private void SuspendSaveSettings()
        {
            _shouldSaveSettings = false;
        }

        /// <summary>
        /// Settings must not be null here: only the contact lookup tolerates null, and the property
        /// reads below do not. Saving is suspended around the assignments because each setter would
        /// otherwise call UpdateSettings and save a half-applied mix of old and new values.
        /// </summary>
        private void UpdateFromSettings(Core.Settings settings)
        {
            SuspendSaveSettings();

            DisplayedContactValue = GetDisplayedContactValue(settings);

            NotificationsEnabled = settings.NotificationsEnabled;
            ShowOnboarding = settings.IsFirstLaunch;
            HasFinishedQuickStart = settings.HasFinishedQuickStart;
            ShowHelpForMelatherm = !settings.DisableMelathermConnectivityHelp;
            ShowHelpForPremium = !settings.DisablePremiumConnectivityHelp;
            ShowHelpForMelaview = !settings.DisableMelaviewConnectivityHelp;
            EnableCrashLog = settings.EnableCrashLog;
            PreventDeviceSleepMode = settings.PreventDeviceSleepMode;
            // Stored after the properties are applied; with saving suspended, the order does not
            // change what is saved.
            _settings = settings;

            ResumeSaveSettings();
        }

        /// <summary>
        /// Every mirrored property is written into the new object, so a single toggle saves the
        /// full current page state. For example, unticking Melatherm help saves
        /// DisableMelathermConnectivityHelp = true along with all the other current values.
        /// </summary>
        private void UpdateSettings()
        {
            if (_shouldSaveSettings && _settings != null)
            {
                var newSettings = _settings.CopyTo<Core.Settings>();
                newSettings.NotificationsEnabled = NotificationsEnabled;
                newSettings.IsFirstLaunch = ShowOnboarding;
                newSettings.HasFinishedQuickStart = HasFinishedQuickStart;
                newSettings.DisableMelathermConnectivityHelp = !ShowHelpForMelatherm;
                newSettings.DisablePremiumConnectivityHelp = !ShowHelpForPremium;
                newSettings.DisableMelaviewConnectivityHelp = !ShowHelpForMelaview;
                newSettings.EnableCrashLog = EnableCrashLog;
                newSettings.PreventDeviceSleepMode = PreventDeviceSleepMode;

                OnSaveSettings(newSettings);
            }
        }
    }
}
