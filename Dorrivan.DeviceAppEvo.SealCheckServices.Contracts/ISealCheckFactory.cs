/*
 * Contract that creates a new seal check with no arguments.
 */
namespace Dorrivan.DeviceAppEvo.SealCheckServices.Contracts
{
    using Dorrivan.DeviceAppEvo.Core;

    public interface ISealCheckFactory
    {
        SealCheck CreateSealCheck();
    }
}
