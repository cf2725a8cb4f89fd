/*
 * Asynchronous confirmations asked before deleting one seal check, a list of seal checks or a
 * device by name, each completing with a bool.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;

namespace Dorrivan.DeviceAppEvo.Views.Dialogs
{
    public interface IDialogs
    {
        Task<bool> ConfirmSealCheckDeletionAsync(Dorrivan.DeviceAppEvo.Core.SealCheck sealCheckToDelete);
        Task<bool> ConfirmSealChecksDeletionAsync(List<Dorrivan.DeviceAppEvo.Core.SealCheck> sealChecksToDelete);
        Task<bool> ConfirmDeviceDeletionAsync(string deviceName);
    }
}
