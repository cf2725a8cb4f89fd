/*
 * Contract listing the sort columns and sort directions a caller may choose.
 */
namespace Dorrivan.DeviceAppEvo.SealCheckServices.Contracts
{
    using Dorrivan.DeviceAppEvo.Core;

    public interface ISealCheckDomain
    {
        SealCheckSortColumn[] GetSortColumns();

        SortDirection[] GetSortDirections();
    }
}
