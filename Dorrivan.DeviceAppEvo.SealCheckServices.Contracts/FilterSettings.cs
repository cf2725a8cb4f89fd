/*
 * Sort column, direction and filter text passed to filter and sorter.
 */
namespace Dorrivan.DeviceAppEvo.SealCheckServices.Contracts
{
    using Dorrivan.DeviceAppEvo.Core;

    public class FilterSettings
    {
        public SealCheckSortColumn SortColumn { get; set; }

        public string FilterText { get; set; }

        /// <summary>
        /// Descending unless set otherwise.
        /// </summary>
        public SortDirection SortDirection { get; set; } = SortDirection.Descending;
    }
}
