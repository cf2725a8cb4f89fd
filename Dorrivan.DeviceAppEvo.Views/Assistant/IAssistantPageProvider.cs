using System;
using System.Threading.Tasks;
using Prism.Navigation;

namespace Dorrivan.DeviceAppEvo.Views.Assistant
{
    /// <summary>
    /// Names the assistant page that comes next, from stored devices, backups and the assistant's
    /// mode.
    /// </summary>
    public interface IAssistantPageProvider
    {
        Task<string> GetGoogleDriveRestorePage();
        Task<string> GetiCloudRestorePage();
        Task<string> GetLocalRestorePage();
        Task<string> GetPageAfterRestoreConfirmation();
        Task<string> GetSetupDevicesPage();
        Task<string> GetStartPageAsync();
        void CheckNavigationAfterMelaviewConnection(Action<string, INavigationParameters> onNavigateToPage, Action<INavigationParameters> onNavigateToRoot);
    }
}
