/*
 * Keeps the current filter text, sort column and sort direction in one FilterSettings created with
 * the store. Each Store method sets one of these, and LoadFilterSettings returns the held
 * settings. The module registers the store as a singleton, so these values are shared across
 * resolves.
 */
using Dorrivan.DeviceAppEvo.SealCheckServices.Contracts;

namespace Dorrivan.DeviceAppEvo.SealCheckServices
{
    internal class SealCheckFilterSettingsStore : ISealCheckFilterSettingsStore
    {
        private FilterSettings _filterSettings = new FilterSettings();

        public FilterSettings LoadFilterSettings()
        {
            return _filterSettings;
        }

        public void StoreFilterText(string filterText)
        {
            _filterSettings.FilterText = filterText;
        }

        public void StoreSortColumn(SealCheckSortColumn sortColumn)
        {
            _filterSettings.SortColumn = sortColumn;
        }

        public void StoreSortDirection(Core.SortDirection sortDirection)
        {
            _filterSettings.SortDirection = sortDirection;
        }
    }
}
