/*
 * Defines how a SealCheck is mapped to a file name string.
 */
using Dorrivan.DeviceAppEvo.Core;

namespace Dorrivan.DeviceAppEvo.Export.Contracts
{
    public interface ISealCheckFileNameProvider
    {
        string GetFileName(SealCheck sealCheck);
    }
}
