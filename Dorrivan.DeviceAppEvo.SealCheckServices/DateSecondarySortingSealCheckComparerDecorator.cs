/*
 * Breaks ties of a wrapped comparer with a second comparer whose result is negated. In the
 * factory's chain, this means checks that are equal on the sort column end up with the newest
 * DateCreated first.
 */
using Dorrivan.DeviceAppEvo.Core;

namespace Dorrivan.DeviceAppEvo.SealCheckServices
{
    internal class DateSecondarySortingSealCheckComparerDecorator : ISealCheckComparer
    {
        private readonly ISealCheckComparer _decoratedComparer;
        private readonly ISealCheckComparer _dateSealCheckComparer;

        public DateSecondarySortingSealCheckComparerDecorator(
            ISealCheckComparer decoratedComparer,
            ISealCheckComparer dateSealCheckComparer)
        {
            _decoratedComparer = decoratedComparer;
            _dateSealCheckComparer = dateSealCheckComparer;
        }

        public int Compare(SealCheck x, SealCheck y)
        {
            var comparerResult = _decoratedComparer.Compare(x, y);

            // If x was created earlier, the date comparer gives -1, which becomes 1, so x sorts
            // after y whatever direction the primary comparer uses.
            comparerResult = comparerResult == 0
                ? _dateSealCheckComparer.Compare(x, y) * -1
                : comparerResult;

            return comparerResult;
        }
    }
}
