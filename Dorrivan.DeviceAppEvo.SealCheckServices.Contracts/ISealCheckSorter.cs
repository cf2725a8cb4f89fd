/*
 * Contract returning seal checks ordered per the sort column and direction in FilterSettings.
 */
namespace Dorrivan.DeviceAppEvo.SealCheckServices.Contracts
{
    using System.Collections.Generic;
    using Dorrivan.DeviceAppEvo.Core;

    public interface ISealCheckSorter
    {
        IEnumerable<SealCheck> SortSealChecks(IEnumerable<SealCheck> sealChecks, FilterSettings filterSettings);
    }
}
