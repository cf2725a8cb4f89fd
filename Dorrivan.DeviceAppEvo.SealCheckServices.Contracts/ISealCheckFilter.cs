/*
 * Contract mapping seal checks plus FilterSettings to a filtered sequence of seal checks.
 */
namespace Dorrivan.DeviceAppEvo.SealCheckServices.Contracts
{
    using System.Collections.Generic;
    using Dorrivan.DeviceAppEvo.Core;

    public interface ISealCheckFilter
    {
        IEnumerable<SealCheck> FilterSealChecks(IEnumerable<SealCheck> sealChecks, FilterSettings filterSettings);
    }
}
