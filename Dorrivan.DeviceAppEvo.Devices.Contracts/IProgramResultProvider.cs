/*
 * Tells whether programming a given device succeeded.
 */
namespace Dorrivan.DeviceAppEvo.Devices.Contracts
{
    using Dorrivan.DeviceAppEvo.Core;

    public interface IProgramResultProvider
    {
        bool WasProgramSuccessful(Device device);
    }
}
