namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantRestore
{
    using System.Linq;
    using System.Threading.Tasks;
    using Acr.UserDialogs;
    using Dorrivan.DeviceAppEvo.MVVM;
    using Dorrivan.DeviceAppEvo.Views.Settings.RestoreBackup;
    using Dorrivan.Libs.App.Backup.Contracts;
    using Dorrivan.Libs.App.Globalization.Contracts;
    using Prism.Navigation;
    using Xamarin.Forms;

    /// <summary>
    /// Represents the model for AssistantRestorePageViewModel
    /// </summary>
    internal class AssistantRestorePageViewModel : ViewModelBase, IAssistantViewModel, IRestoreBackupViewModel
    {
        private readonly IAssistantPageProvider _assistantPageProvider;
        private readonly IUpdateableLocaleProvider _updateableLocaleProvider;

        private FileInfoViewmodel[] _fileInfoViewmodels;
        private FileInfo[] _files;
        private IProgressDialog progress;
        private readonly object progressLock = new object();
        private RestoreSource restoreSource;

        /// <summary>
        /// Initializes a new instance of the <see cref="AssistantRestorePageViewModel"/> class
        /// </summary>
        /// <param name="navigationService">The navigation service</param>
        /// <param name="stringLocalizer">The string localizer</param>
        /// <param name="userDialogs">The user dialogs</param>
        public AssistantRestorePageViewModel( INavigationService navigationService, IStringLocalizer stringLocalizer, IUserDialogs userDialogs, IAssistantPageProvider assistantPageProvider, IUpdateableLocaleProvider updateableLocaleProvider )
            : base(navigationService, stringLocalizer, userDialogs)
        {
            this._assistantPageProvider = assistantPageProvider;
            this._updateableLocaleProvider = updateableLocaleProvider;

            // Loading starts on NavigatingTo, so the file list is requested again on every
            // navigation to this page.
            this.NavigatingTo += this.OnNavigatingTo;
        }

        /// <summary>
        /// This event gets triggered when the google drive files should get queried
        /// </summary>
        public event System.Func<Task> GetGoogleDriveFiles;

        /// <summary>
        /// This event gets invoked when the icloud files should be queried
        /// </summary>
        public event System.Func<Task> GetiCloudFiles;

        /// <summary>
        /// This event gets triggered when the local files should get queried
        /// </summary>
        public event System.Func<Task> GetLocalFiles;

        /// <summary>
        /// This event gets triggers when the google drive backup should be restored
        /// </summary>
        public event System.Func<FileInfo, Task> RestoreGoogleDriveBackup;

        /// <summary>
        /// This event gets triggers when the icloud backup should be restored
        /// </summary>
        public event System.Func<FileInfo, Task> RestoreiCloudBackup;

        /// <summary>
        /// This event gets triggers when the local backup should be restored
        /// </summary>
        public event System.Func<FileInfo, Task> RestoreLocalBackup;

        /// <summary>
        /// Gets the description
        /// </summary>
        public string Description => this["Assistant_Restore_Description"];

        /// <summary>
        /// Gets or sets the file info viewmodels
        /// </summary>
        public FileInfoViewmodel[] FileInfoViewmodels {
            get => this._fileInfoViewmodels;
            set => this.SetProperty(ref this._fileInfoViewmodels, value);
        }

        /// <summary>
        /// Gets or sets the files
        /// </summary>
        public FileInfo[] Files {
            get => this._files;
            set {
                this.SetProperty(ref this._files, value);
                // Each file is wrapped together with its position in the list; a null array throws
                // here.
                this.FileInfoViewmodels = value.Select((fileInfo, index) => new FileInfoViewmodel(fileInfo, index)).ToArray();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the next button is visible
        /// </summary>
        public bool IsNextVisible => true;

        /// <summary>
        /// Gets a value indicating whether the previous button is visible
        /// </summary>
        public bool IsPreviousVisible => true;

        /// <summary>
        /// Gets the main title
        /// </summary>
        public string MainTitle => this["Assistant_Title"];

        /// <summary>
        /// Gets the next caption
        /// </summary>
        public string NextCaption => this["Assistant_Skip"];

        /// <summary>
        /// Gets the next command
        /// </summary>
        public Command NextCommand { get; private set; }

        /// <summary>
        /// Gets the previous caption
        /// </summary>
        public string PreviousCaption => this["Assistant_Previous"];

        /// <summary>
        /// Gets the previous command
        /// </summary>
        public Command PreviousCommand { get; private set; }

        /// <summary>
        /// Gets the restore command
        /// </summary>
        public Command RestoreFileCommand { get; private set; }

        /// <summary>
        /// Gets the title
        /// </summary>
        public string Title => this["Settings_RestoreBackup"];

        /// <summary>
        /// Is called when the viewmodel has detected a restore error
        /// </summary>
        /// <param name="error">The restore error</param>
        public void OnError( RestoreError error )
        {
            // The progress dialog and the loading overlay are both removed before the alert, since
            // either may be showing depending on whether progress was ever reported.
            this.DestroyProgressIndicator();
            this.HideLoading();
            // The localization key is built from the enum name, for example "RestoreError_" plus
            // the member name, so each RestoreError member needs a matching string.
            this.UserDialogs.Alert(this[$"{nameof(RestoreError)}_{error}"]);
        }

        /// <summary>
        /// Is called when the viewmodel has detected a progress update
        /// </summary>
        /// <param name="progress">The progress</param>
        public void OnProgressUpdated( double progress )
        {
            // A value of zero or below never opens the dialog, so the progress dialog appears only
            // after the first real progress report.
            if (progress > 0)
            {
                this.CreateProgressIndicator();
                this.UpdateProgressIndicator(progress);
            }
        }

        /// <summary>
        /// Is called when the viewmodel has detected that the backup was restored successfully
        /// </summary>
        public void RestoredBackupSuccessfully()
        {
            this.DestroyProgressIndicator();
            this.HideLoading();

            // The locale is refreshed before leaving, because restored data may bring a different
            // language setting.
            this._updateableLocaleProvider.RefreshLocale();

            // The absolute path replaces the whole navigation stack, so the user cannot go back
            // into the assistant; Restored=true tells the devices page where it came from.
            this.NavigateAsync($"/MenuViewWrapper/NavigationRootPage/DevicesPage?Restored=true");
        }

        /// <summary>
        /// Shows the loading
        /// </summary>
        /// <param name="message">The message to be displayed</param>
        public void ShowLoading( string message )
        {
            this.UserDialogs.ShowLoading(message, MaskType.Black);
        }

        /// <summary>
        /// Shows the loading
        /// </summary>
        public void ShowLoading()
        {
            this.ShowLoading(string.Empty);
        }

        /// <summary>
        /// hides the loading
        /// </summary>
        public void HideLoading()
        {
            this.UserDialogs.HideLoading();
        }

        /// <summary>
        /// Initializes the commands
        /// </summary>
        protected override void InitializeCommands()
        {
            // These are created here and not in the constructor because the base class calls
            // InitializeCommands.
            this.NextCommand = new Command(this.OnNext);
            this.PreviousCommand = new Command(this.OnPrevious);
            this.RestoreFileCommand = new Command<FileInfo>(this.OnRestoreFile);
        }

        /// <summary>
        /// Invokes the GetGoogleDriveFiles event
        /// </summary>
        /// <returns>A task</returns>
        protected virtual Task InvokeGetGoogleDriveFiles()
        {
            // If nobody subscribed, this returns null instead of a task, and awaiting that null in
            // RunForRestoreSource throws.
            return this.GetGoogleDriveFiles?.Invoke();
        }

        /// <summary>
        /// Invokes the GetiCloudFiles event
        /// </summary>
        /// <returns>A task</returns>
        protected virtual Task InvokeGetiCloudFiles()
        {
            return this.GetiCloudFiles?.Invoke();
        }

        /// <summary>
        /// Invokes the GetLocalFiles event
        /// </summary>
        /// <returns>A task</returns>
        protected virtual Task InvokeGetLocalFiles()
        {
            return this.GetLocalFiles?.Invoke();
        }

        /// <summary>
        /// Invokes the RestoreGoogleDriveBackup event
        /// </summary>
        /// <param name="fileToRestore">The file to restore</param>
        protected virtual Task InvokeRestoreGoogleDriveBackup( FileInfo fileToRestore )
        {
            // Loading is shown before the handler runs; it is hidden again by OnError or
            // RestoredBackupSuccessfully, not when the returned task completes.
            this.ShowLoading(this["RestoreBackup_RestoringBackup"]);

            return this.RestoreGoogleDriveBackup?.Invoke(fileToRestore);
        }

        /// <summary>
        /// Invokes the RestoreiCloudBackup event
        /// </summary>
        /// <param name="arg">The fileheader</param>
        protected virtual Task InvokeRestoreiCloudBackup( FileInfo arg )
        {
            this.ShowLoading(this["RestoreBackup_RestoringBackup"]);

            return this.RestoreiCloudBackup?.Invoke(arg);
        }

        /// <summary>
        /// Invokes the RestoreLocalBackup event
        /// </summary>
        /// <param name="arg">The header</param>
        protected virtual Task InvokeRestoreLocalBackup( FileInfo arg )
        {
            this.ShowLoading(this["RestoreBackup_RestoringBackup"]);

            return this.RestoreLocalBackup?.Invoke(arg);
        }

        /// <summary>
        /// Creates the progress indicator
        /// </summary>
        private void CreateProgressIndicator()
        {
            // Progress reports may come from other threads, so creating, updating and removing the
            // dialog share one lock to stop two dialogs being opened or a disposed one being
            // updated.
            lock(this.progressLock)
            {
                // Only the first positive report creates the dialog; later reports reuse it until
                // DestroyProgressIndicator clears the field.
                if (this.progress == null)
                    this.progress = this.UserDialogs.Progress(this["RestoreBackup_RestoringBackup"], null, null, true, MaskType.Black);
            }
        }

        /// <summary>
        /// Destroys the progress indicator
        /// </summary>
        private void DestroyProgressIndicator()
        {
            lock(this.progressLock)
            {
                // Does nothing when no dialog exists, so errors or success reported before any
                // progress are fine and calling this twice has no effect.
                if (this.progress == null)
                    return;

                this.progress.Hide();
                this.progress.Dispose();
                // Clearing the field lets a later restore open a new dialog instead of touching
                // the disposed one.
                this.progress = null;
            }
        }

        /// <summary>
        /// Is called when the page gets navigated to
        /// </summary>
        /// <param name="navigationParameters">The navigation parameters</param>
        private async void OnNavigatingTo( INavigationParameters navigationParameters )
        {
            // The source is read once per navigation and kept for later restore requests, so a
            // restore always uses the same source the list was loaded from.
            this.restoreSource = navigationParameters.GetValue<RestoreSource>(nameof(RestoreSource));

            // The loading overlay covers the whole query; it is hidden only after the awaited
            // handler finishes, so a handler that throws leaves it showing.
            this.ShowLoading(this["Loading"]);

            await this.RunForRestoreSource(this.restoreSource, RestoreSource.Local, this.InvokeGetLocalFiles);
            await this.RunForRestoreSource(this.restoreSource, RestoreSource.iCloud, this.InvokeGetiCloudFiles);
            await this.RunForRestoreSource(this.restoreSource, RestoreSource.GoogleDrive, this.InvokeGetGoogleDriveFiles);

            this.HideLoading();
        }

        /// <summary>
        /// Is called when the next button is pressed
        /// </summary>
        private async void OnNext()
        {
            // Skipping the restore asks the provider which setup page comes next rather than using
            // a fixed path.
            var nextPage = await this._assistantPageProvider.GetSetupDevicesPage();
            await this.NavigateAsync(nextPage);
        }

        /// <summary>
        /// Is called when the navigation should go back
        /// </summary>
        private void OnPrevious()
        {
            this.GoBackAsync();
        }

        /// <summary>
        /// Is called when the backup should be restored
        /// </summary>
        /// <param name="param">The header</param>
        private async void OnRestoreFile( FileInfo param )
        {
            // Only one of these three calls passes the source check, so their order does not
            // matter; param goes to the handler of the source chosen when the page was opened.
            await this.RunForRestoreSource(this.restoreSource, RestoreSource.iCloud, ()=>this.InvokeRestoreiCloudBackup(param));
            await this.RunForRestoreSource(this.restoreSource, RestoreSource.Local, () => this.InvokeRestoreLocalBackup(param));
            await this.RunForRestoreSource(this.restoreSource, RestoreSource.GoogleDrive, () => this.InvokeRestoreGoogleDriveBackup(param));
        }

        /// <summary>
        /// Runs func only when the chosen source equals targetSource, so each page load or restore
        /// triggers exactly one source's handler; for any other source value nothing runs and the
        /// awaited task completes at once.
        /// </summary>
        private async Task RunForRestoreSource(RestoreSource restoreSource, RestoreSource targetSource, System.Func<Task> func)
        {
            if(restoreSource == targetSource)
            {
                await func.Invoke();
            }
        }

        /// <summary>
        /// Updates the progress indicator
        /// </summary>
        /// <param name="progress">The progress</param>
        private void UpdateProgressIndicator( double progress )
        {
            lock(this.progressLock)
            {
                if (this.progress != null)
                    this.progress.PercentComplete = (int)(progress * 100);
            }
        }

        /// <summary>
        /// Wraps one backup entry for the list view and passes its device name, name and timestamp
        /// through; Index is its zero-based position in Files.
        /// </summary>
        public class FileInfoViewmodel
        {
            public FileInfoViewmodel( FileInfo fileInfo, int index )
            {
                this.FileInfo = fileInfo;
                this.Index = index;
            }

            public string DeviceName => this.FileInfo.DeviceName;
            public FileInfo FileInfo { get; }
            public int Index { get; }
            public string Name => this.FileInfo.Name;
            public System.DateTime Timestamp => this.FileInfo.Timestamp;
        }
    }
}
