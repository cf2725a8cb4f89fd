/*
 * Picks the name of the next assistant page from the data currently available: Google Drive,
 * iCloud or local backups, stored devices, the Android storage permission and the current
 * assistant mode. Each restore getter returns the restore page when at least one backup file is
 * listed, and the no-restore page otherwise. Both backup clients are built from the injected
 * factory only when first used. After a Melaview connection, the assistant mode selects a
 * navigation tuple, which is then handed to one of the two callbacks the caller supplies.
 */
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.Libs.App.Backup.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Dorrivan.Libs.App.UserInterface.Contracts;
using Prism.AppModel;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using Unity;

namespace Dorrivan.DeviceAppEvo.Views.Assistant
{
    internal class AssistantPageProvider : IAssistantPageProvider
    {
        private readonly IDeviceRepository _deviceRepository;
        private readonly IDeviceService _deviceService;
        /// <summary>
        /// Wrapping the factory calls in Lazy means building this provider creates neither backup
        /// client. Each client is created at most once, the first time its property is read.
        /// </summary>
        private readonly Lazy<IBackupClient> _googleDriveBackupClient;
        private readonly IFilesLister _iCloudFilesLister;
        private readonly Lazy<IBackupClient> _localBackupClient;
        private readonly IPermissionChecker _externalStoragePermissionChecker;
        private readonly AssistantModeProvider _assistantModeProvider;
        private readonly IUbiquityContainerProvider _ubiquityContainerProvider;

        private IBackupClient GoogleDriveBackupClient => _googleDriveBackupClient.Value;

        private bool IsAndroidDevice => _deviceService.RuntimePlatform == RuntimePlatform.Android;

        private IBackupClient LocalBackupClient => _localBackupClient.Value;

        public AssistantPageProvider(
            IUbiquityContainerProvider ubiquityContainerProvider,
            [Dependency("iCloudFilesLister")] IFilesLister iCloudFilesLister,
            IDeviceService deviceService,
            IDeviceRepository deviceRepository,
            IBackupClientFactory backupClientFactory,
            [Dependency("ExternalStoragePermissionChecker")] IPermissionChecker externalStoragePermissionChecker,
            AssistantModeProvider assistantModeProvider)
        {
            _ubiquityContainerProvider = ubiquityContainerProvider;
            _iCloudFilesLister = iCloudFilesLister;
            _deviceService = deviceService;
            _deviceRepository = deviceRepository;
            _externalStoragePermissionChecker = externalStoragePermissionChecker;
            _assistantModeProvider = assistantModeProvider;
            _googleDriveBackupClient = new Lazy<IBackupClient>(backupClientFactory.CreateRemoteBackupClient);
            _localBackupClient = new Lazy<IBackupClient>(backupClientFactory.CreateLocalBackupClient);
        }

        public async Task<string> GetGoogleDriveRestorePage()
        {
            // Listing files here is what forces creation of the remote client.
            var backupFiles = await GoogleDriveBackupClient.ListBackupFilesAsync();
            return backupFiles.Any() ? "AssistantRestorePage" : "AssistantNoRestoreAvailablePage";
        }

        public async Task<string> GetiCloudRestorePage()
        {
            var hasData = await CanRestoreiCloudFilesAsync();

            return hasData ? "AssistantRestorePage" : "AssistantNoRestoreAvailablePage";
        }

        public Task<string> GetLocalRestorePage()
        {
            // Only on Android, and only when the external storage permission is missing, the
            // permission request page is returned without listing any files. Every other case
            // falls through to the same listing as after a restore confirmation.
            return IsAndroidDevice && !_externalStoragePermissionChecker.HasPermission ? Task.FromResult("AssistantRequestRestorePage") :
                GetPageAfterRestoreConfirmation();
        }

        /// <summary>
        /// Lists local backups without checking any permission. GetLocalRestorePage delegates here
        /// once the Android permission gate passes.
        /// </summary>
        public async Task<string> GetPageAfterRestoreConfirmation()
        {
            var localBackupFiles = await LocalBackupClient.ListBackupFilesAsync();

            return localBackupFiles.Any() ? "AssistantRestorePage" : "AssistantNoRestoreAvailablePage";
        }

        public async Task<string> GetSetupDevicesPage()
        {
            var hasDevices = await HasDevicesAsync();

            // Any stored device leads to the overview page. An empty repository leads to the
            // welcome page.
            return hasDevices ? "AssistantAddedDevicesOverviewPage" : "AssistantWelcomePage";
        }

        /// <summary>
        /// Always the same page, completed synchronously.
        /// </summary>
        public Task<string> GetStartPageAsync() => Task.FromResult("AssistantSelectRestoreSourcePage");

        public void CheckNavigationAfterMelaviewConnection(Action<string, INavigationParameters> onNavigateToPage, Action<INavigationParameters> onNavigateToRoot)
        {
            // Both builders are passed as delegates, so only the one matching the current mode is
            // run.
            var navigation = CheckAssistantMode(GetNavigationToSealCheckOverviewPage, GetNavigationToAssistantSearchDeviceViewPage);
            ShouldNavigateToPage(navigation, onNavigateToPage, onNavigateToRoot);
        }

        private void ShouldNavigateToPage((string page, bool navigateToRoot, INavigationParameters parameter) navigation,
            Action<string, INavigationParameters> onNavigateToPage, Action<INavigationParameters> onNavigateToRoot)
        {
            // The root flag wins over the page. For example, the seal check tuple (null, true,
            // parameters) calls onNavigateToRoot, while the search tuple
            // ("../../AssistantSearchDevicePage", false, null) calls onNavigateToPage with null
            // parameters.
            if (navigation.navigateToRoot)
            {
                onNavigateToRoot(navigation.parameter);
            }
            else if (!string.IsNullOrWhiteSpace(navigation.page))
            {
                onNavigateToPage(navigation.page, navigation.parameter);
            }
            else
            {
                // Reached only by a tuple with navigateToRoot false and a null or whitespace page.
                // Neither builder in this class produces that.
                throw new ArgumentException("The navigation should either navigate to a page or to the root.", nameof(navigation));
            }
        }

        private async Task<bool> CanRestoreiCloudFilesAsync()
        {
            // Without a default ubiquity container, the result is false and the iCloud lister is
            // never called.
            if (!_ubiquityContainerProvider.HasDefaultContainerUri())
            {
                return false;
            }

            var backupFiles = await _iCloudFilesLister.ListAvailableBackupFiles();
            return backupFiles.Any();
        }

        private async Task<bool> HasDevicesAsync()
        {
            var devices = await _deviceRepository.GetAllDevicesAsync();
            return devices.Any();
        }

        private (string page, bool navigateToRoot, INavigationParameters parameter) CheckAssistantMode(Func<(string page, bool navigateToRoot, INavigationParameters parameters)> onArchiveSealChecks,
            Func<(string page, bool navigateToRoot, INavigationParameters parameters)> onSearchDevices)
        {
            var assistantMode = _assistantModeProvider.AssistantMode;
            switch (assistantMode)
            {
                // None, RestoreBackup and SetUpDevice all continue to device search. Only the
                // archive seal check mode navigates to root.
                case AssistantMode.None:
                case AssistantMode.RestoreBackup:
                case AssistantMode.SetUpDevice:
                    return onSearchDevices();
                case AssistantMode.ConnectMelaviewToArchiveSealChecks:
                    return onArchiveSealChecks();
                default:
                    // Any AssistantMode value not listed above throws instead of picking a page.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private (string page, bool navigateToRoot, INavigationParameters parameter) GetNavigationToAssistantSearchDeviceViewPage()
        {
            // The relative "../../" prefix steps back two levels in the Prism navigation stack
            // before showing the search page, and no parameters are sent.
            return ("../../AssistantSearchDevicePage", false, null);
        }

        private (string page, bool navigateToRoot, INavigationParameters parameter) GetNavigationToSealCheckOverviewPage()
        {
            // Both flags are sent as true with a navigation to root, so the page in the tuple is
            // left null.
            var parameter = new NavigationParameters
            {
                {"archive", true},
                {"update", true}
            };
            return (null, true, parameter);
        }
    }
}
