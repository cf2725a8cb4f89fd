/*
 * Drives a backup-restore page: on navigation it reads which source (Google Drive, iCloud or
 * local) to use, asks subscribers of the matching "get files" event to fill Files, then, after the
 * user confirms a chosen file, raises the matching restore event. The view model owns no backup
 * logic itself; it dispatches through two dictionaries keyed by RestoreSource. External code then
 * reports back through OnProgressUpdated, RestoredBackupSuccessfully or OnError. These switch
 * between a loading dialog and a progress dialog, which share one lock.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Dorrivan.Libs.App.Backup.Contracts;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.DeviceAppEvo.MVVM;
using Prism.Navigation;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Settings.RestoreBackup
{
    public class RestoreBackupPageViewModel : ViewModelBase, IRestoreBackupViewModel
    {
        private readonly IUpdateableLocaleProvider _updateableLocaleProvider;
        /// <summary>
        /// Maps each RestoreSource to the handler that loads its file list; the Unknown entry
        /// throws ArgumentException, so a missing "source" parameter fails at navigation time.
        /// </summary>
        private readonly Dictionary<RestoreSource, Func<Task>> _getFilesActions;
        /// <summary>
        /// Same dispatch pattern as _getFilesActions, used for the restore step; looked up with the
        /// source stored at navigation, not the one current when the user taps.
        /// </summary>
        private readonly Dictionary<RestoreSource, Func<FileInfo, Task>> _restoreBackupActions;
        private FileInfo[] _files;
        private RestoreSource _restoreSource;
        /// <summary>
        /// The percent dialog, created lazily on the first positive progress report and reused for
        /// the rest of the restore.
        /// </summary>
        private IProgressDialog _progress;
        private bool _showListView;
        /// <summary>
        /// The indeterminate dialog shown from the start of a restore until progress starts being
        /// reported.
        /// </summary>
        private IProgressDialog _loading = null;
        /// <summary>
        /// Serializes every create, update and destroy of both dialogs, so a progress update cannot
        /// touch a dialog another call is hiding and disposing.
        /// </summary>
        private readonly object _progressLock = new object();

        public RestoreBackupPageViewModel(INavigationService navigationService,
                                          IStringLocalizer stringLocalizer,
                                          IUserDialogs userDialogs,
                                          IUpdateableLocaleProvider updateableLocaleProvider)
            : base(navigationService, stringLocalizer, userDialogs)
        {
            _updateableLocaleProvider = updateableLocaleProvider;

            NavigatedTo += new Action<INavigationParameters>(OnNavigatedTo);
            NavigatingTo += new Action<INavigationParameters>(OnNavigatingTo);

            _getFilesActions = new Dictionary<RestoreSource, Func<Task>>
            {
                { RestoreSource.GoogleDrive, OnGetGoogleDriveFiles },
                { RestoreSource.iCloud, OnGetiCloudFiles },
                { RestoreSource.Local, OnGetLocalFiles },
                { RestoreSource.Unknown, ()=>{ throw new ArgumentException("Restore source is not known."); } },
            };

            _restoreBackupActions = new Dictionary<RestoreSource, Func<FileInfo, Task>>
            {
                { RestoreSource.GoogleDrive, OnRestoreGoogleDriveBackup },
                { RestoreSource.iCloud, OnRestoreiCloudFile },
                { RestoreSource.Local, OnRestoreLocalBackup },
                { RestoreSource.Unknown, (FileInfo file)=>{ throw new ArgumentException("Restore source is not known."); } },
            };
        }

        public event Func<Task> GetGoogleDriveFiles;
        public event Func<Task> GetiCloudFiles;
        public event Func<Task> GetLocalFiles;
        public event Func<FileInfo, Task> RestoreGoogleDriveBackup;
        public event Func<FileInfo, Task> RestoreiCloudBackup;
        public event Func<FileInfo, Task> RestoreLocalBackup;

        public FileInfo[] Files
        {
            get { return _files; }
            set
            {
                SetProperty(ref _files, value);
                // An empty array sets ShowListView to false, hiding the list.
                ShowListView = _files.Length > 0;
            }
        }

        public bool ShowListView
        {
            get
            {
                return _showListView;
            }
            set
            {
                SetProperty(ref _showListView, value);
            }
        }

        public Command RestoreFileCommand
        {
            get;
            private set;
        }

        public void RestoredBackupSuccessfully()
        {
            DestroyIndicators();
            _updateableLocaleProvider.RefreshLocale();
            // Absolute navigation resets the stack to the settings page and passes Restored=true
            // so that page can tell a restore just finished.
            NavigateAsync("/MenuViewWrapper/NavigationRootPage/SettingsPage?Restored=true");
        }

        public async void OnError(RestoreError error)
        {
            DestroyIndicators();
            // The resource key is built from the enum's name, so each RestoreError value needs a
            // matching "RestoreError_<name>" string.
            await UserDialogs.AlertAsync(this[$"RestoreError_{error}"]);
            await GoBackAsync();
        }

        public void OnProgressUpdated(double progress)
        {
            // Zero or negative reports are ignored, so the loading dialog stays up until real
            // progress arrives.
            if (progress > 0d)
            {
                DestroyLoadingIndicator();
                // Creates the progress dialog only if none exists; the loading dialog is removed
                // first so the two are never both shown from here.
                CreateProgressIndicator();
                // Progress is a fraction: 0.42 becomes 42 percent in UpdateProgressIndicator.
                UpdateProgressIndicator(progress);
            }
        }

        public void ShowLoading()
        {
            UserDialogs.ShowLoading(string.Empty);
        }

        public void HideLoading()
        {
            UserDialogs.HideLoading();
        }

        protected override void InitializeCommands()
        {
            RestoreFileCommand = new Command<FileInfo>(OnRestoreFile);
        }

        protected virtual Task OnGetiCloudFiles()
        {
            // Returns null when nobody subscribes; with several subscribers the multicast invoke
            // returns only the last handler's Task.
            return GetiCloudFiles?.Invoke();
        }

        protected virtual Task OnRestoreiCloudFile(FileInfo fileToRestore)
        {
            CreateLoadingIndicator();
            return RestoreiCloudBackup?.Invoke(fileToRestore);
        }

        protected virtual Task OnGetGoogleDriveFiles()
        {
            return GetGoogleDriveFiles?.Invoke();
        }

        protected virtual Task OnRestoreGoogleDriveBackup(FileInfo fileToRestore)
        {
            CreateLoadingIndicator();
            return RestoreGoogleDriveBackup?.Invoke(fileToRestore);
        }

        protected virtual Task OnGetLocalFiles()
        {
            return GetLocalFiles?.Invoke();
        }

        protected virtual Task OnRestoreLocalBackup(FileInfo fileToRestore)
        {
            CreateLoadingIndicator();
            return RestoreLocalBackup?.Invoke(fileToRestore);
        }

        private async Task<bool> ConfirmRestoreAsync(FileInfo fileToRestore)
        {
            // The localized template gets the backup time as its {0} argument, e.g. "05.03.2024
            // 14:07" with a 24-hour clock.
            return await UserDialogs.ConfirmAsync(string.Format(this["ConfirmRestoreBackup"], fileToRestore.Timestamp.ToString("dd.MM.yyyy HH:mm")));
        }

        private void CreateProgressIndicator()
        {
            lock (_progressLock)
            {
                if (_progress == null)
                {
                    _progress = UserDialogs.Progress(this["RestoreBackup_RestoringBackup"]);
                }
            }
        }

        private void CreateLoadingIndicator()
        {
            lock (_progressLock)
            {
                _loading = UserDialogs.Loading(this["RestoreBackup_RestoringBackup"]);
            }
        }

        private void UpdateProgressIndicator(double progress)
        {
            lock (_progressLock)
            {
                if (_progress != null)
                {
                    // The cast truncates: 0.999 gives 99, not 100.
                    _progress.PercentComplete = (int)(progress * 100d);
                }
            }
        }

        private void DestroyIndicators()
        {
            DestroyLoadingIndicator();
            // Loading goes first, matching the order in which the two dialogs replace each other
            // during a restore.
            DestroyProgressIndicator();
        }

        private void DestroyProgressIndicator()
        {
            lock (_progressLock)
            {
                if (_progress != null)
                {
                    _progress.Hide();
                    _progress.Dispose();
                    _progress = null;
                }
            }
        }

        private void DestroyLoadingIndicator()
        {
            lock (_progressLock)
            {
                if (_loading != null)
                {
                    _loading.Hide();
                    _loading.Dispose();
                    _loading = null;
                }
            }
        }

        private async void OnNavigatedTo(INavigationParameters parameters)
        {
            // Stored for the page's lifetime; OnRestoreFile later uses it to pick the restore
            // handler.
            _restoreSource = GetRestoreSource(parameters);

            UserDialogs.ShowLoading(string.Empty);
            // Loading was already shown in OnNavigatingTo; it is shown again here, around the file
            // fetch only.
            await _getFilesActions[_restoreSource]();
            UserDialogs.HideLoading();
        }

        private void OnNavigatingTo(INavigationParameters parameters)
        {
            UserDialogs.ShowLoading(string.Empty);
        }

        private RestoreSource GetRestoreSource(INavigationParameters parameters)
        {
            // Succeeds only if the parameter is present and is a RestoreSource; any other value
            // yields Unknown.
            if (parameters.TryGetValue("source", out RestoreSource source))
            {
                return source;
            }

            return RestoreSource.Unknown;
        }

        private async void OnRestoreFile(FileInfo fileToRestore)
        {
            // Nothing happens if the user cancels the confirmation dialog.
            if (await ConfirmRestoreAsync(fileToRestore))
            {
                await _restoreBackupActions[_restoreSource](fileToRestore);
            }
        }
    }
}
