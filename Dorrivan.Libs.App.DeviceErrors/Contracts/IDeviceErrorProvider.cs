using System.Collections.Generic;
using System.Threading.Tasks;
using Dorrivan.Libs.App.Core;

namespace Dorrivan.Libs.App.DeviceErrors.Contracts
{
    public interface IDeviceErrorProvider
    {
        /// <summary>
        /// The entries in the current language (or the fallback) whose code and device type match
        /// exactly.
        /// </summary>
        Task<List<DeviceError>> FindExactDeviceErrors(string errorCode, string deviceType);
    }
}
