/*
 * Contract that takes a single seal check to add.
 */
namespace Dorrivan.DeviceAppEvo.SealCheckServices.Contracts
{
    using Dorrivan.DeviceAppEvo.Core;

    public interface IAddSealCheckService
    {
        void AddSealCheck(SealCheck sealCheck);
    }
}
