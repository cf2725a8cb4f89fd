/*
 * Lists and restores backups from iCloud, Google Drive and local storage in answer to six
 * view-model events. Before its restore work, each restore closes every injected database and sets
 * the device-update suspend flag; afterwards it clears the flag without reopening connections.
 * Google Drive and local work goes through backup clients from the factory, and local access is
 * gated by an external-storage permission check. iCloud backups are opened as documents,
 * downloaded if needed, and unpacked entry by entry through the file restorer. Outcomes reach the
 * view model through callbacks that map failures to RestoreError values.
 */
using System;
using System.Linq;
using Dorrivan.DeviceAppEvo.Database;
using Dorrivan.DeviceAppEvo.Devices.Contracts;
using Dorrivan.DeviceAppEvo.Helpers;
using Dorrivan.DeviceAppEvo.Views;
using Dorrivan.Libs.App.Backup.Contracts;
using Dorrivan.Libs.App.Compression.Contracts;
using Dorrivan.Libs.App.Extensions;
using Dorrivan.Libs.App.SystemServices.Contracts;
using System.Threading.Tasks;
using FileInfo = Dorrivan.Libs.App.Backup.Contracts.FileInfo;

namespace Dorrivan.DeviceAppEvo {
	internal partial class RestoreBackupIntegrations : Integration<IRestoreBackupViewModel> {
		private readonly IBackupClientFactory _backupClientFactory;
		private readonly IPermissionChecker _externalStoragePermissionChecker;
		private readonly IZipArchiveFactory _zipArchiveFactory;
		private readonly IFileRestorer _fileRestorer;
		/// <summary>
		/// SuspendUpdate closes the connection of every database in this array before a restore.
		/// </summary>
		private readonly IDatabase[] _databases;
		private readonly IDeviceUpdateSuspender _deviceUpdateSuspender;
		private readonly IInternetConnectionChecker _internetConnectionChecker;
		private readonly SafeViewModelNotification<IRestoreBackupViewModel> _safeViewModelNotification;
		private readonly IFilesLister _filesLister;
		private readonly IiCloudDocumentFactory _iCloudDocumentFactory;

		public RestoreBackupIntegrations(
			[Unity.Dependency("iCloudFilesLister")]
			IFilesLister filesLister,
			IiCloudDocumentFactory iCloudDocumentFactory,
			IBackupClientFactory backupClientFactory,
			IBackupDirectoryProvider backupDirectoryProvider,
			[Unity.Dependency("ExternalStoragePermissionChecker")]
			IPermissionChecker externalStoragePermissionChecker,
			IZipArchiveFactory zipArchiveFactory,
			IFileRestorer fileRestorer,
			IDatabase[] databases,
			IDeviceUpdateSuspender deviceUpdateSuspender,
			IInternetConnectionChecker internetConnectionChecker,
			SafeViewModelNotification<IRestoreBackupViewModel> safeViewModelNotification
		) {
			_filesLister = filesLister;
			_iCloudDocumentFactory = iCloudDocumentFactory;
			_backupClientFactory = backupClientFactory;
			_externalStoragePermissionChecker = externalStoragePermissionChecker;
			_zipArchiveFactory = zipArchiveFactory;
			_fileRestorer = fileRestorer;
			_databases = databases;
			_deviceUpdateSuspender = deviceUpdateSuspender;
			_internetConnectionChecker = internetConnectionChecker;
			_safeViewModelNotification = safeViewModelNotification;
			// Registers this integration with the notifier, which NotifyGoogleDriveFiles later
			// uses to update the view model.
			_safeViewModelNotification.SetIntegration(this);
		}

		protected override void SubscribeEvents(IRestoreBackupViewModel viewModel) {
			viewModel.GetiCloudFiles += OnGetiCloudFiles;
			viewModel.RestoreiCloudBackup += OnRestoreiCloudBackup;
			viewModel.GetGoogleDriveFiles += OnGetGoogleDriveFiles;
			viewModel.RestoreGoogleDriveBackup += OnRestoreGoogleDriveBackup;
			viewModel.GetLocalFiles += OnGetLocalFiles;
			viewModel.RestoreLocalBackup += OnRestoreLocalBackup;
		}

		protected override void UnsubscribeEvents(IRestoreBackupViewModel viewModel) {
			viewModel.GetiCloudFiles -= OnGetiCloudFiles;
			viewModel.RestoreiCloudBackup -= OnRestoreiCloudBackup;
			viewModel.GetGoogleDriveFiles -= OnGetGoogleDriveFiles;
			viewModel.RestoreGoogleDriveBackup -= OnRestoreGoogleDriveBackup;
			viewModel.GetLocalFiles -= OnGetLocalFiles;
			viewModel.RestoreLocalBackup -= OnRestoreLocalBackup;
		}

		/// <summary>
		/// Connectivity is checked first, so an offline device reports NoInternetConnection without
		/// touching the remote client. After that, a listing exception is reported as
		/// CheckUserLogin and the parameterless failure callback as CreatingFailed.
		/// </summary>
		private async Task GetGoogleDriveFiles(Action<FileInfo[]> onGotFiles, Action<RestoreError> onError) {
			if (!await _internetConnectionChecker.IsConnectedAsync()) {
				onError(RestoreError.NoInternetConnection);
				return;
			}
			await _backupClientFactory.CreateRemoteBackupClient().ListBackupFilesAsync()
				.HandleTask(
					onGotFiles,
					() => { onError(RestoreError.CreatingFailed); },
					e => { onError(RestoreError.CheckUserLogin); }
				);
		}

		/// <summary>
		/// There is no connectivity check or error callback here, so an exception from the lister
		/// propagates to the caller of OnGetiCloudFiles.
		/// </summary>
		private async Task GetiCloudFiles(Action<FileInfo[]> onGotFiles) {
			var files = await _filesLister.ListAvailableBackupFiles();
			onGotFiles(files.ToArray());
		}

		/// <summary>
		/// Listing runs only inside the first callback of the permission check. Two of the other
		/// outcomes report WhitelistIsEmpty; the third is a no-op, so the view model hears nothing
		/// in that case.
		/// </summary>
		private async Task GetLocalFiles(Action<FileInfo[]> onGotFiles, Action<RestoreError> onError) {
			await _externalStoragePermissionChecker.CheckAndRequestPermissionAsync(
				async () => {
					await _backupClientFactory.CreateLocalBackupClient().ListBackupFilesAsync()
						.HandleTask(
							onGotFiles,
							() => { onError(RestoreError.CreatingFailed); },
							e => { onError(RestoreError.CheckUserLogin); }
						);
				},
				() => { onError(RestoreError.WhitelistIsEmpty); },
				() => { },
				e => { onError(RestoreError.WhitelistIsEmpty); });
		}

		private Task OnGetiCloudFiles() {
			return GetiCloudFiles(f => { ViewModel.Files = f; });
		}

		private Task OnGetGoogleDriveFiles() {
			return GetGoogleDriveFiles(NotifyGoogleDriveFiles, e => { ViewModel?.OnError(e); });
		}

		private Task OnGetLocalFiles() {
			return GetLocalFiles(NotifyLocalFiles, e => { ViewModel?.OnError(e); });
		}

		private Task OnRestoreGoogleDriveBackup(FileInfo backupToRestore) {
			return RestoreGoogleDriveBackup(backupToRestore, () => { ViewModel?.RestoredBackupSuccessfully(); }, e => { ViewModel?.OnError(e); });
		}

		private Task OnRestoreLocalBackup(FileInfo backupToRestore) {
			return RestoreLocalBackup(backupToRestore, () => { ViewModel?.RestoredBackupSuccessfully(); }, e => { ViewModel?.OnError(e); });
		}

		private Task OnRestoreiCloudBackup(FileInfo backupToRestore) {
			return RestoreiCloudBackup(backupToRestore, () => { ViewModel?.RestoredBackupSuccessfully(); }, e => { ViewModel?.OnError(e); },
				p => { ViewModel?.OnProgressUpdated(p); });
		}

		/// <summary>
		/// Suspension wraps the awaited restore, so the flag stays set until the HandleTask call
		/// completes.
		/// </summary>
		private async Task RestoreGoogleDriveBackup(FileInfo backupToRestore, Action onSuccess, Action<RestoreError> onError) {
			SuspendUpdate();
			await _backupClientFactory.CreateRemoteBackupClient().RestoreFromBackupAsync(backupToRestore)
				.HandleTask(onSuccess,
					() => { onError(RestoreError.CreatingFailed); },
					e => { onError(RestoreError.ErrorRestoring); }
				);
			ResumeUpdate();
		}

		private async Task RestoreiCloudBackup(FileInfo backupToRestore, Action onSuccess, Action<RestoreError> onError, Action<double> onProgressUpdated) {
			// The backup Id is parsed as a System.Uri, which throws on a malformed or relative
			// value before any error callback can run. The document is disposed when the block
			// exits, on every return path.
			using (var iCloudDocument = _iCloudDocumentFactory.Create(new System.Uri(backupToRestore.Id))) {
				// A backup that is already downloaded skips the connectivity check entirely; for
				// example, IsDownloaded true while offline goes straight to RestoreBackup.
				if (!backupToRestore.IsDownloaded && !await IsInternetConnectionAvailable()) {
					onError(RestoreError.NoInternetConnection);
					return;
				}
				if (!backupToRestore.IsDownloaded) {
					// Download progress is forwarded to onProgressUpdated. A failed download is
					// reported as NoInternetConnection or CreatingFailed, and on success the
					// restore runs from the success callback.
					await iCloudDocument.DownloadAsync(onProgressUpdated)
						.HandleTask(async () => await RestoreBackup(iCloudDocument, onSuccess, onError),
							() => { onError(RestoreError.CreatingFailed); },
							e => { onError(RestoreError.NoInternetConnection); }
						 );
					// This return keeps the restore from running a second time below.
					return;
				}
				await RestoreBackup(iCloudDocument, onSuccess, onError);
			}
		}

		/// <summary>
		/// Suspension starts only here, after any download, so downloading itself does not close
		/// the databases.
		/// </summary>
		private async Task RestoreBackup(IiCloudDocument iCloudDocument, Action onSuccess, Action<RestoreError> onError) {
			SuspendUpdate();
			await RestoreBackup(iCloudDocument)
				.HandleTask(onSuccess,
					() => { onError(RestoreError.CreatingFailed); },
					e => { onError(RestoreError.ErrorRestoring); }
				);
			ResumeUpdate();
		}

		/// <summary>
		/// Loads the document, opens its stream as a zip archive and restores each entry in archive
		/// order, awaiting one file at a time. An exception stops at the current entry and leaves
		/// the earlier entries restored.
		/// </summary>
		private async Task RestoreBackup(IiCloudDocument iCloudDocument) {
			await iCloudDocument.LoadAsync();
			var stream = iCloudDocument.GetStream();
			var zipArchive = _zipArchiveFactory.CreateZipArchive(stream);
			foreach (var zipFile in zipArchive.GetAllFiles()) {
				await _fileRestorer.RestoreFileAsync(zipFile.FileName, zipFile.Stream);
			}
		}

		/// <summary>
		/// SuspendUpdate runs before the permission check, so even a denied permission closes the
		/// databases and toggles the flag.
		/// </summary>
		private async Task RestoreLocalBackup(FileInfo backupToRestore, Action onSuccess, Action<RestoreError> onError) {
			SuspendUpdate();
			await _externalStoragePermissionChecker.CheckAndRequestPermissionAsync(
				async () => {
					await _backupClientFactory.CreateLocalBackupClient().RestoreFromBackupAsync(backupToRestore)
						.HandleTask(
							onSuccess,
							() => { onError(RestoreError.CreatingFailed); },
							e => { onError(RestoreError.ErrorRestoring); }
						);
				},
				() => { onError(RestoreError.WhitelistIsEmpty); },
				() => { },
				e => { onError(RestoreError.WhitelistIsEmpty); });
			ResumeUpdate();
		}

		private void SuspendUpdate() {
			_deviceUpdateSuspender.SuspendDeviceUpdate = true;
			foreach (var database in _databases) {
				database.CloseConnection();
			}
		}

		private void ResumeUpdate() {
			_deviceUpdateSuspender.SuspendDeviceUpdate = false;
		}

		private async Task<bool> IsInternetConnectionAvailable() {
			return await _internetConnectionChecker.IsConnectedAsync();
		}

		private void NotifyLocalFiles(FileInfo[] files) {
			ViewModel.Files = files;
		}

		/// <summary>
		/// NotifyLocalFiles and the iCloud listing assign Files directly, while the Google Drive
		/// result is applied through the safe notifier.
		/// </summary>
		private void NotifyGoogleDriveFiles(FileInfo[] files) {
			_safeViewModelNotification.NotifyViewModel(() => {
				ViewModel.Files = files;
			});
		}

	}
}
