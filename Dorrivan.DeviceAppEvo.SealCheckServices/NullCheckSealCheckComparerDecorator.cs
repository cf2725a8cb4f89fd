/*
 * Stands in front of the comparer chain so that no inner comparer reads a property of a null seal
 * check.
 */
using Dorrivan.DeviceAppEvo.Core;

namespace Dorrivan.DeviceAppEvo.SealCheckServices
{
    internal class NullCheckSealCheckComparerDecorator : ISealCheckComparer
    {
        private readonly ISealCheckComparer _decoratedComparer;

        public NullCheckSealCheckComparerDecorator(ISealCheckComparer decoratedComparer)
        {
            _decoratedComparer = decoratedComparer;
        }

        public int Compare(SealCheck x, SealCheck y)
        {
            // A null on either side counts as equal to anything, so the wrapped comparer only ever
            // receives two non-null checks.
            if (x == null || y == null)
            {
                return 0;
            }

            return _decoratedComparer.Compare(x, y);
        }
    }
}
