/*
 * Defines how a single SealCheck is written asynchronously; callers await the Task.
 */
using Dorrivan.DeviceAppEvo.Core;
using System.Threading.Tasks;

namespace Dorrivan.DeviceAppEvo.Export.Contracts
{
    public interface ISealCheckWriter
    {
        Task WriteSealCheckAsync(SealCheck sealCheck);
    }
}
