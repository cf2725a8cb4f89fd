namespace Dorrivan.DeviceAppEvo.Database.Contracts
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Core;

    /// <summary>
    /// Stores the recorded seal checks, identified by Id.
    /// </summary>
    public interface ISealCheckRepository
    {
        void AddSealCheck(SealCheck sealCheck);

        void DeleteSealCheck(SealCheck sealCheck);

        Task<IEnumerable<SealCheck>> GetAllSealChecksAsync();
    }
}
