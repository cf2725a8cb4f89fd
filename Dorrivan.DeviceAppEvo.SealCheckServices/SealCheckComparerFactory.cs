/*
 * Builds the comparer used to sort seal checks from a sort column and a direction. Each known
 * column maps to a string or date comparer over the property of the same name. That comparer is
 * then wrapped three times: direction first, then a newest-first DateCreated tie-break, then a
 * null guard on the outside. The caller receives the outermost decorator and hands it to a sort.
 */
using System;
using Dorrivan.DeviceAppEvo.SealCheckServices.Contracts;

namespace Dorrivan.DeviceAppEvo.SealCheckServices
{
    internal class SealCheckComparerFactory
    {
        public ISealCheckComparer CreateSealCheckComparer(SealCheckSortColumn sortColumn, Core.SortDirection sortDirection)
        {
            switch (sortColumn)
            {
                case SealCheckSortColumn.DeviceDesignation:
                {
                    return DecorateSealCheckComparer(
                        new GenericStringSealCheckComparer("DeviceDesignation"),
                        sortDirection);
                }

                case SealCheckSortColumn.DateCreated:
                {
                    return DecorateSealCheckComparer(
                        new DateSealCheckComparer("DateCreated"),
                        sortDirection);
                }

                case SealCheckSortColumn.DateRecorded:
                {
                    return DecorateSealCheckComparer(
                        new DateSealCheckComparer("DateRecorded"),
                        sortDirection);
                }

                case SealCheckSortColumn.Location:
                {
                    return DecorateSealCheckComparer(
                        new GenericStringSealCheckComparer("Location"),
                        sortDirection);
                }

                case SealCheckSortColumn.Approval:
                {
                    return DecorateSealCheckComparer(
                        new GenericStringSealCheckComparer("Approval"),
                        sortDirection);
                }

                case SealCheckSortColumn.Remarks:
                {
                    return DecorateSealCheckComparer(
                        new GenericStringSealCheckComparer("Remarks"),
                        sortDirection);
                }

                default:
                {
                    // Any SealCheckSortColumn value without a case here, such as an integer cast
                    // to the enum, throws instead of producing some order.
                    throw new InvalidOperationException($"{sortColumn} is no known SortColumn");
                }
            }
        }

        /// <summary>
        /// The wrapping order matters. The direction factor applies only to the primary column, so
        /// the DateCreated tie-break stays newest first in both directions. The null check runs
        /// before any inner comparer touches a property.
        /// </summary>
        private static ISealCheckComparer DecorateSealCheckComparer(ISealCheckComparer comparer, Core.SortDirection sortDirection)
        {
            return new NullCheckSealCheckComparerDecorator(
                new DateSecondarySortingSealCheckComparerDecorator(
                    new SortOrderSealCheckComparerDecorator(
                        comparer,
                        sortDirection),
                    new DateSealCheckComparer("DateCreated")));
        }
    }
}
