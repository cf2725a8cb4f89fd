/*
 * Contract returning recent seal check locations and a default device designation.
 */
namespace Dorrivan.DeviceAppEvo.SealCheckServices.Contracts
{
    using Dorrivan.DeviceAppEvo.Core;

    public interface IGetSealCheckService
    {
        string[] GetLatestSealCheckLocations();

        string GetDefaultDeviceDesignation();
    }
}
