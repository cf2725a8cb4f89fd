/*
 * Tells callers which sort columns and directions the seal-check list offers, with the column set
 * chosen by a flag injected at construction.
 */
using Unity;
using Dorrivan.DeviceAppEvo.SealCheckServices.Contracts;
using Core = Dorrivan.DeviceAppEvo.Core;

namespace Dorrivan.DeviceAppEvo.SealCheckServices
{
    internal class SealCheckDomain : ISealCheckDomain
    {
        private readonly bool _reducedColumns;

        /// <summary>
        /// The flag is resolved from the Unity container under the name
        /// "UseReducedColumnSetForSealChecks".
        /// </summary>
        public SealCheckDomain([Dependency("UseReducedColumnSetForSealChecks")]bool reducedColumns)
        {
            _reducedColumns = reducedColumns;
        }

        /// <summary>
        /// The reduced set keeps the columns a seal check is mostly found by.
        /// </summary>
        public SealCheckSortColumn[] GetSortColumns()
        {
            // The full set comes from Enum.GetValues, ordered by the enum's underlying values. The
            // reduced set keeps this fixed order of three.
            return _reducedColumns
                ? new[] { SealCheckSortColumn.DateCreated, SealCheckSortColumn.DeviceDesignation, SealCheckSortColumn.Location }
                : (SealCheckSortColumn[])System.Enum.GetValues(typeof(SealCheckSortColumn));
        }

        public Core.SortDirection[] GetSortDirections()
        {
            return new[] { Core.SortDirection.Descending, Core.SortDirection.Ascending };
        }
    }
}
