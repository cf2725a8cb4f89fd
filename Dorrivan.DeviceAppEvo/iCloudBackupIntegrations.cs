/*
 * Creates a backup of the app's content in iCloud and reports whether iCloud is usable. A backup
 * request gets a file name and asks the ubiquity container for that file's URI. It then suspends
 * device updates and closes each database connection, zips every backupable file into one stream,
 * and saves the stream as an iCloud document. Results go back to the view model as a finish call
 * or a BackupError, and the suspension flag is cleared when the attempt ends.
 */
using Dorrivan.DeviceAppEvo.Views;
using Dorrivan.Libs.App.Backup.Contracts;

using System;
using System.IO;
using System.Threading.Tasks;
using Dorrivan.DeviceAppEvo.Database;

using Dorrivan.Libs.App.Extensions;
using Dorrivan.DeviceAppEvo.Devices.Contracts;
using Dorrivan.Libs.App.Compression.Contracts;
using Dorrivan.Libs.App.Core;

namespace Dorrivan.DeviceAppEvo
{
    internal partial class iCloudBackupIntegrations : Integration<IiCloudBackupViewModel>
    {
        private readonly IBackupableContentProvider _backupableContentProvider;
        private readonly IiCloudDocumentFactory _iCloudDocumentFactory;
        private readonly IUbiquityContainerProvider _ubiquityContainerProvider;
        private readonly IBackupFileNameProvider _backupFileNameProvider;
        private readonly IZipArchiveFactory _zipArchiveFactory;
        /// <summary>
        /// Every database in this array has its connection closed before zipping; an empty array
        /// means none is closed.
        /// </summary>
        private readonly IDatabase[] _databases;
        private readonly IDeviceUpdateSuspender _deviceUpdateSuspender;

        public iCloudBackupIntegrations(IUbiquityContainerProvider ubiquityContainerProvider,
                                        IBackupableContentProvider backupableContentProvider,
                                        IiCloudDocumentFactory iCloudDocumentFactory,
                                        IBackupFileNameProvider backupFileNameProvider,
                                        IZipArchiveFactory zipArchiveFactory,
                                        IDatabase[] databases,
                                        IDeviceUpdateSuspender deviceUpdateSuspender)
        {
            _ubiquityContainerProvider = ubiquityContainerProvider;
            _backupableContentProvider = backupableContentProvider;
            _iCloudDocumentFactory = iCloudDocumentFactory;
            _backupFileNameProvider = backupFileNameProvider;
            _zipArchiveFactory = zipArchiveFactory;
            _databases = databases;
            _deviceUpdateSuspender = deviceUpdateSuspender;
        }

        protected override void SubscribeEvents(IiCloudBackupViewModel viewModel)
        {
            viewModel.CheckiCloudAvailability += OnCheckiCloudAvailability;
            viewModel.iCloudBackup += OniCloudBackup;
        }

        protected override void UnsubscribeEvents(IiCloudBackupViewModel viewModel)
        {
            viewModel.CheckiCloudAvailability -= OnCheckiCloudAvailability;
            viewModel.iCloudBackup -= OniCloudBackup;
        }

        private void OnCheckiCloudAvailability()
        {
            // Availability means only that a default ubiquity container URI exists, and the result
            // is pushed to the view model synchronously.
            ViewModel.OnUpdateiCloudAvailability(CheckiCloudAvailability());
        }

        private void OniCloudBackup()
        {
            // Both outcomes go to whichever view model is loaded when the callback runs, if any.
            CreateiCloudBackup(() => ViewModel?.OnCreateBackupFinished(), OnBackupError);
        }

        private bool CheckiCloudAvailability()
        {
            return _ubiquityContainerProvider.HasDefaultContainerUri();
        }

        private void CreateiCloudBackup(Action onSuccess, Action<BackupError> onError)
        {
            string fileName = _backupFileNameProvider.CreateBackupFileName();
            // If the URI cannot be obtained, the backup stops with CannotFetchFileMetadata before
            // anything is suspended or zipped.
            _ubiquityContainerProvider.GetUriForFile(fileName, uri => CreateiCloudBackupForFileUri(uri, onSuccess, onError),
                                                     () => onError(BackupError.CannotFetchFileMetadata));
        }

        /// <summary>
        /// Device updates are suspended and connections closed before the files are zipped, so the
        /// database files are not written during the copy. ResumeDatabaseAccess runs once the
        /// steps before it have finished, whether or not one of them throws.
        /// </summary>
        private async void CreateiCloudBackupForFileUri(Uri fileUri, Action onSuccess, Action<BackupError> onError)
        {
            try
            {
                SuspendDatabaseAccess();

                var elementsToBackup = _backupableContentProvider.GetElementsToBackup();
                var zipStream = await ZipBackupElementsAsync(elementsToBackup);
                // The document is closed after either save result, then disposed when the using
                // block ends.
                using (var iCloudDocument = _iCloudDocumentFactory.Create(fileUri))
                {
                    iCloudDocument.SetStream(zipStream);
                    bool savedSuccessfully = await iCloudDocument.SaveAsync();
                    // SaveAsync returning false is reported as CannotSaveFile, the same error the
                    // catch block uses for exceptions.
                    if (savedSuccessfully)
                    {
                        onSuccess();
                    }
                    else
                    {
                        onError(BackupError.CannotSaveFile);
                    }

                    await iCloudDocument.CloseAsync();
                }
            }
            catch (Exception)
            {
                // Exceptions from zipping, file access, creating, saving or closing the document
                // all end here, so this method reports no other error kind.
                onError(BackupError.CannotSaveFile);
            }
            finally
            {
                ResumeDatabaseAccess();
            }
        }

        private async Task<Stream> ZipBackupElementsAsync(BackupElement[] backupElements)
        {
            var archive = _zipArchiveFactory.CreateZipArchive();
            // Each file is opened read-only and stored under its app-relative path, and each
            // stream is disposed before the next file is opened.
            foreach (var backupElement in backupElements)
            {
                using (var fileStream = File.OpenRead(backupElement.FullPath))
                {
                    await archive.AddFileAsync(backupElement.AppRelativePath, fileStream);
                }
            }
            // The archive is finished here and its stream returned for the iCloud document to
            // save.
            return archive.CloseAndGetStream();
        }

        private void SuspendDatabaseAccess()
        {
            // Stays true until ResumeDatabaseAccess runs in the backup's finally block.
            _deviceUpdateSuspender.SuspendDeviceUpdate = true;

            foreach (var database in _databases)
            {
                //Close database connection to allow save file
                database.GetConnection();
                database.CloseConnection();
            }
        }

        private void ResumeDatabaseAccess()
        {
            // Only the update flag is reset; database connections are not reopened here.
            _deviceUpdateSuspender.SuspendDeviceUpdate = false;
        }

        private void OnBackupError(BackupError error)
        {
            ViewModel?.OnBackupError(error);
        }
    }
}
