/*
 * Creates backups, either on Google Drive or on local storage, when the settings view model raises
 * its backup events, and reports progress, completion, cancellation and errors back through that
 * view model. Both paths first suspend device updates and cycle every database connection, then
 * run the backup, then clear the suspension flag. The Google Drive path checks for an internet
 * connection first and can be cancelled through the shared cancellation token provider. The local
 * path runs only after the external storage permission check.
 */
using Acr.UserDialogs;
using Dorrivan.DeviceAppEvo.Database;
using Dorrivan.Libs.App.Backup.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;
using System;
using System.Threading;
using System.Threading.Tasks;
using Unity;

namespace Dorrivan.DeviceAppEvo
{
	internal class CreateBackupIntegrations : Integration<Views.Settings.SettingsPageViewModel>
	{
		private readonly IBackupClientFactory _backupClientFactory;
		private readonly IPermissionChecker _externalStoragePermissionChecker;
		private readonly IBackupErrorFactory _backupErrorFactory;
		private readonly IDatabase[] _databases;
		private readonly Devices.Contracts.IDeviceUpdateSuspender _deviceUpdateSuspender;
		private readonly IInternetConnectionChecker _internetConnectionChecker;
		private readonly Libs.App.Threading.Contracts.ICancellationTokenProvider _cancellationTokenProvider;

		/// <summary>
		/// The permission checker is resolved by Unity under the registration name
		/// "ExternalStoragePermissionChecker", not by type alone.
		/// </summary>
		public CreateBackupIntegrations(IBackupClientFactory backupClientFactory,
			[Dependency("ExternalStoragePermissionChecker")] IPermissionChecker externalStoragePermissionChecker,
			IBackupErrorFactory backupErrorFactory,
			IDatabase[] databases,
			Devices.Contracts.IDeviceUpdateSuspender deviceUpdateSuspender,
			IInternetConnectionChecker internetConnectionChecker,
			Libs.App.Threading.Contracts.ICancellationTokenProvider cancellationTokenProvider)
		{
			_backupClientFactory = backupClientFactory;
			_externalStoragePermissionChecker = externalStoragePermissionChecker;
			_backupErrorFactory = backupErrorFactory;
			_databases = databases;
			_deviceUpdateSuspender = deviceUpdateSuspender;
			_internetConnectionChecker = internetConnectionChecker;
			_cancellationTokenProvider = cancellationTokenProvider;
		}

		protected override void SubscribeEvents(Views.Settings.SettingsPageViewModel viewModel)
		{
			viewModel.CreateGoogleDriveBackup += OnCreateGoogleDriveBackup;
			viewModel.CreateLocalBackup += OnCreateLocalBackup;
			viewModel.CancelGoogleDriveBackup += OnCancelGoogleDriveBackup;
		}

		/// <summary>
		/// Removes exactly the three handlers added in SubscribeEvents, so the two methods must be
		/// kept in step.
		/// </summary>
		protected override void UnsubscribeEvents(Views.Settings.SettingsPageViewModel viewModel)
		{
			viewModel.CreateGoogleDriveBackup -= OnCreateGoogleDriveBackup;
			viewModel.CreateLocalBackup -= OnCreateLocalBackup;
			viewModel.CancelGoogleDriveBackup -= OnCancelGoogleDriveBackup;
		}

		/// <summary>
		/// This is an async void event handler. Every view model call uses ?. because the view
		/// model may be gone by the time the await completes.
		/// </summary>
		private async void OnCreateGoogleDriveBackup()
		{
			var cancellationToken = _cancellationTokenProvider.GetUncancelledToken();

			await Libs.App.Extensions.TaskExtensions.HandleTask(
				CreateGoogleDriveBackupAsync(cancellationToken,
					(progress) => { ViewModel?.OnBackupProgressUpdated(progress); },
					() => { ViewModel?.OnBackupError(Libs.App.Backup.Contracts.BackupError.NoInternetConnection); }),
				(connected) => { if (connected) ViewModel?.OnCreateBackupFinished(); },
				() => { ViewModel?.OnBackupCanceled(); },
				(Exception e) =>
				{
					var backupError = _backupErrorFactory.CreateFromException(e);
					ViewModel?.OnBackupError(backupError);
				});
		}

		/// <summary>
		/// Returns true after a finished upload and false when offline. The finally block clears
		/// the device-update suspension on every exit, whether the method returns, throws or is
		/// cancelled.
		/// </summary>
		private async Task<bool> CreateGoogleDriveBackupAsync(CancellationToken cancellationToken, BackupProgressCallback onBackupProgressUpdated, Action onNoInternetConnection)
		{
			try
			{
				SuspendDatabaseAccess();

				// This check comes after SuspendDatabaseAccess, so an offline result still passes
				// through the finally block.
				if (!await _internetConnectionChecker.IsConnectedAsync(cancellationToken))
				{
					onNoInternetConnection();
					return false;
				}

				var remoteBackupClient = _backupClientFactory.CreateRemoteBackupClient();

				await remoteBackupClient.CreateBackupAsync(
					onBackupProgressUpdated,
					cancellationToken);
				return true;
			}
			finally
			{
				ResumeDatabaseAccess();
			}
		}
		/// <summary>
		/// Cancels through the provider that supplied the token to the running Google Drive backup.
		/// </summary>
		private void OnCancelGoogleDriveBackup()
		{
			_cancellationTokenProvider.Cancel();
		}


		private async void OnCreateLocalBackup()
		{
			await CreateLocalBackupAsync(
				onCreateBackupFinished: () => { ViewModel?.OnCreateBackupFinished(); },
				onError: (error) => { ViewModel?.OnBackupError(error); }
				);
		}

		/// <summary>
		/// A failure of the backup itself maps to Unknown. The other permission callbacks that take
		/// no error map to MissingPermission, and the one with empty braces does nothing.
		/// </summary>
		private async Task CreateLocalBackupAsync(Action onCreateBackupFinished, Action<BackupError> onError)
		{
			SuspendDatabaseAccess();

			await _externalStoragePermissionChecker.CheckAndRequestPermissionAsync(
				() => Libs.App.Extensions.TaskExtensions.HandleTask(
					_backupClientFactory.CreateLocalBackupClient().CreateBackupAsync(),
					() => onCreateBackupFinished(),
					() => { },
					(e) => onError(BackupError.Unknown)),
				() => onError(BackupError.MissingPermission),
				() => { },
				(e) => onError(BackupError.MissingPermission)
			);

			// Runs only after the whole permission and backup flow has been awaited.
			ResumeDatabaseAccess();
		}

		/// <summary>
		/// Sets the suspension flag first, then gets and closes each database's connection in turn
		/// before any backup work starts.
		/// </summary>
		private void SuspendDatabaseAccess()
		{
			_deviceUpdateSuspender.SuspendDeviceUpdate = true;

			foreach (var database in _databases)
			{
				database.GetConnection();
				database.CloseConnection();
			}
		}

		private void ResumeDatabaseAccess()
		{
			_deviceUpdateSuspender.SuspendDeviceUpdate = false;
		}
	}
}
