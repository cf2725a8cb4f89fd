/*
 * Contract for an asynchronous request that returns device information, with an optional
 * cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using Dorrivan.DeviceAppEvo.Core;

namespace Dorrivan.DeviceAppEvo.Communication.Evolution
{
    public interface IDeviceInfoRequest
    {
        Task<Device> SendRequestAsync();

        Task<Device> SendRequestAsync(CancellationToken cancellationToken);
    }
}
