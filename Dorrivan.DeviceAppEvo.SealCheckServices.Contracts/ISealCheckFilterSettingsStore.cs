/*
 * Contract that loads a whole FilterSettings but stores its filter text, sort column and direction
 * one at a time.
 */
namespace Dorrivan.DeviceAppEvo.SealCheckServices.Contracts
{
    using Dorrivan.DeviceAppEvo.Core;

    public interface ISealCheckFilterSettingsStore
    {
        FilterSettings LoadFilterSettings();

        void StoreFilterText(string filterText);

        void StoreSortColumn(SealCheckSortColumn sortColumn);

        void StoreSortDirection(SortDirection sortDirection);
    }
}
