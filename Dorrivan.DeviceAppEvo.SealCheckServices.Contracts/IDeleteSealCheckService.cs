/*
 * Contract that takes a single seal check to delete.
 */
namespace Dorrivan.DeviceAppEvo.SealCheckServices.Contracts
{
    using Dorrivan.DeviceAppEvo.Core;

    public interface IDeleteSealCheckService
    {
        void DeleteSealCheck(SealCheck sealCheck);
    }
}
