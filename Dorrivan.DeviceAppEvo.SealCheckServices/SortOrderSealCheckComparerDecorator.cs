/*
 * Applies the sort direction to a wrapped comparer by multiplying its result by a sign factor.
 */
using Dorrivan.DeviceAppEvo.Core;

namespace Dorrivan.DeviceAppEvo.SealCheckServices
{
    internal class SortOrderSealCheckComparerDecorator : ISealCheckComparer
    {
        private readonly ISealCheckComparer _decoratedComparer;
        private readonly SortDirection _sortDirection;

        public SortOrderSealCheckComparerDecorator(ISealCheckComparer decoratedComparer, SortDirection sortDirection)
        {
            _decoratedComparer = decoratedComparer;
            _sortDirection = sortDirection;
        }

        public int Compare(SealCheck x, SealCheck y)
        {
            // Any value other than Ascending flips the sign. For example, an inner result of 1
            // becomes -1 for Descending, which puts x before y.
            var sortDirectionFactor = _sortDirection == SortDirection.Ascending ? +1 : -1;

            return _decoratedComparer.Compare(x, y) * sortDirectionFactor;
        }
    }
}
