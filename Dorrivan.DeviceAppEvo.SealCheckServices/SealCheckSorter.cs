/*
 * Sorts seal checks into a new list, using a comparer built from the column and direction in the
 * filter settings.
 */
using System.Collections.Generic;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.SealCheckServices.Contracts;

namespace Dorrivan.DeviceAppEvo.SealCheckServices
{
    internal class SealCheckSorter : ISealCheckSorter
    {
        private readonly SealCheckComparerFactory _sealCheckComparerFactory = new SealCheckComparerFactory();

        public IEnumerable<SealCheck> SortSealChecks(IEnumerable<SealCheck> sealChecks, FilterSettings filterSettings)
        {
            // Copying leaves the caller's sequence untouched. List.Sort is not stable, so checks
            // the comparer calls equal may end up in any order.
            var sortedSealChecks = new List<SealCheck>(sealChecks);

            var comparer = this._sealCheckComparerFactory.CreateSealCheckComparer(filterSettings.SortColumn, filterSettings.SortDirection);
            sortedSealChecks.Sort(comparer);

            return sortedSealChecks;
        }
    }
}
