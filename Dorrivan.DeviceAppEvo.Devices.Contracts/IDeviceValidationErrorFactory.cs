/*
 * Creates the errors for duplicate designations and duplicate IP addresses.
 */
namespace Dorrivan.DeviceAppEvo.Devices.Contracts
{
    public interface IDeviceValidationErrorFactory
    {
        DeviceValidationError CreateDuplicateDesignationError();

        DeviceValidationError CreateDuplicateIpAddressError();
    }
}   
