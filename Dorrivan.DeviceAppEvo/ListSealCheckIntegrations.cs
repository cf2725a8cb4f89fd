/*
 * Connects the seal check list page view model to the seal check repository, the image store and a
 * persisted set of filter settings. Each event other than start first writes its change (filter
 * text, sort column, sort direction or deletions) to the settings store or repository. It then
 * reads the settings back, reloads all seal checks with their image bytes, filters and sorts them,
 * and hands the result to the view model. Start and deletion deliver two lists, the complete set
 * and then the filtered, sorted set; search and sort changes deliver only the filtered, sorted
 * set. Search runs deferred through the throttled execution and returns its result via the
 * dispatcher; the other paths report back directly after their await.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.DeviceAppEvo.SealCheckServices.Contracts;
using Dorrivan.DeviceAppEvo.Views.SealCheck;
using Dorrivan.Libs.App.Images.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Dorrivan.Libs.App.Threading.Contracts;
using Unity;

namespace Dorrivan.DeviceAppEvo
{
    /// <summary>
    ///     Loads seal checks.
    /// </summary>
    internal class
        ListSealCheckIntegrations : Integration<SealCheckListPageViewModel>
    {
        private readonly ISealCheckRepository _sealCheckRepository;
        private readonly ISealCheckDomain _sealCheckDomain;
        private readonly IImageProvider _imageProvider;
        /// <summary>
        /// Persists filter text, sort column and sort direction; handlers store their one change
        /// and then load the full FilterSettings, so each list shown combines the newest value with
        /// the stored others.
        /// </summary>
        private readonly ISealCheckFilterSettingsStore _sealCheckFilterSettingsStore;
        private readonly ISealCheckSorter _sealCheckSorter;
        private readonly ISealCheckFilter _sealCheckFilter;
        private readonly IThrottledExecution _throttledExecution;
        private readonly IDispatcher _dispatcher;

        public ListSealCheckIntegrations(ISealCheckRepository sealCheckRepository,
                                         ISealCheckDomain sealCheckDomain,
                                         IImageProvider imageProvider,
                                         ISealCheckFilterSettingsStore sealCheckFilterSettingsStore,
                                         ISealCheckSorter sealCheckSorter,
                                         ISealCheckFilter sealCheckFilter,
                                         [Dependency("InputThrottledExecution")]
                                         IThrottledExecution throttledExecution,
                                         IDispatcher dispatcher)
        {
            _sealCheckRepository = sealCheckRepository;
            _sealCheckDomain = sealCheckDomain;
            _imageProvider = imageProvider;
            _sealCheckFilterSettingsStore = sealCheckFilterSettingsStore;
            _sealCheckSorter = sealCheckSorter;
            _sealCheckFilter = sealCheckFilter;
            _throttledExecution = throttledExecution;
            _dispatcher = dispatcher;
        }

        protected override void SubscribeEvents(SealCheckListPageViewModel viewModel)
        {
            viewModel.Start += OnStart;
            viewModel.SearchSealCheck += OnSearchSealCheck;
            viewModel.ChangeSortColumn += OnChangeSortColumn;
            viewModel.ChangeSortDirection += OnChangeSortDirection;
            viewModel.DeleteSealChecks += OnDeleteSealChecks;
        }

        protected override void UnsubscribeEvents(SealCheckListPageViewModel viewModel)
        {
            viewModel.Start -= OnStart;
            viewModel.SearchSealCheck -= OnSearchSealCheck;
            viewModel.ChangeSortColumn -= OnChangeSortColumn;
            viewModel.ChangeSortDirection -= OnChangeSortDirection;
            viewModel.DeleteSealChecks -= OnDeleteSealChecks;
        }

        /// <summary>
        /// The view model gets the full list first and then the filtered, sorted list, each only if
        /// ViewModel is not null at that point.
        /// </summary>
        private async void OnDeleteSealChecks(IEnumerable<SealCheck> sealChecksToDelete)
        {
            await DeleteSealChecks(sealChecksToDelete, allSealChecks => { ViewModel?.OnLoadedSealChecks(allSealChecks); },
                                   filteredSealChecks =>
                                   {
                                       ViewModel?.OnLoadedFilteredSealChecks(filteredSealChecks);
                                   });
        }

        private async Task DeleteSealChecks(IEnumerable<SealCheck> sealChecksToDelete,
                                            Action<IEnumerable<SealCheck>> onLoadedSealChecks,
                                            Action<IEnumerable<SealCheck>> onLoadedFilteredSealChecks)
        {
            // Each check is deleted before anything is reloaded, so the reload below runs only
            // after all the deletions.
            foreach (SealCheck sealCheckToDelete in sealChecksToDelete)
            {
                DeleteSealCheck(sealCheckToDelete);
            }

            // Settings are only read here, because deletion changes the repository, not the filter
            // or sort.
            FilterSettings filterSettings = _sealCheckFilterSettingsStore.LoadFilterSettings();

            SealCheck[] allSealChecks = await LoadSealChecksAsync();
            IEnumerable<SealCheck> filteredSealChecks = ProcessSealChecks(allSealChecks, filterSettings);

            onLoadedSealChecks(allSealChecks);
            onLoadedFilteredSealChecks(filteredSealChecks);
        }

        private void DeleteSealCheck(SealCheck sealCheck)
        {
            // The image is deleted first, using the file name held by the record, and then the
            // record itself.
            _imageProvider.DeleteImage(sealCheck.ImageFileName);
            _sealCheckRepository.DeleteSealCheck(sealCheck);
        }

        private void OnStart()
        {
            // The view model's own methods are passed directly as the three callbacks that Start
            // needs.
            Start(ViewModel.OnInitialized, ViewModel.OnLoadedSealChecks, ViewModel.OnLoadedFilteredSealChecks);
        }

        private void OnSearchSealCheck(string filterText)
        {
            SearchSealCheck(filterText,
                            sealChecks => { ViewModel?.OnLoadedFilteredSealChecks(sealChecks); });
        }

        private async void OnChangeSortColumn(SealCheckSortColumn sortColumn)
        {
            await ChangeSortColumn(sortColumn,
                                   sealChecks => { ViewModel?.OnLoadedFilteredSealChecks(sealChecks); });
        }

        private async void OnChangeSortDirection(SortDirection sortDirection)
        {
            await ChangeSortDirection(sortDirection,
                                      sealChecks => { ViewModel?.OnLoadedFilteredSealChecks(sealChecks); });
        }

        private async Task ChangeSortDirection(SortDirection sortDirection,
                                               Action<IEnumerable<SealCheck>> onLoadedSealChecks)
        {
            // The direction is stored before the settings are loaded, so the FilterSettings read
            // next already carries it along with the current filter text and column.
            _sealCheckFilterSettingsStore.StoreSortDirection(sortDirection);
            FilterSettings filterSettings = _sealCheckFilterSettingsStore.LoadFilterSettings();

            SealCheck[] sealChecks = await LoadSealChecksAsync();
            IEnumerable<SealCheck> sortedSealChecks = ProcessSealChecks(sealChecks, filterSettings);

            onLoadedSealChecks(sortedSealChecks);
        }

        private async Task ChangeSortColumn(SealCheckSortColumn sortColumn,
                                            Action<IEnumerable<SealCheck>> onLoadedSealChecks)
        {
            // This follows the same order as the direction change: the column is stored first,
            // then the combined settings are read.
            _sealCheckFilterSettingsStore.StoreSortColumn(sortColumn);
            FilterSettings filterSettings = _sealCheckFilterSettingsStore.LoadFilterSettings();

            SealCheck[] sealChecks = await LoadSealChecksAsync();
            IEnumerable<SealCheck> sortedSealChecks = ProcessSealChecks(sealChecks, filterSettings);

            onLoadedSealChecks(sortedSealChecks);
        }

        private void SearchSealCheck(string filterText, Action<IEnumerable<SealCheck>> onLoadedSealChecks)
        {
            // The text is stored at once. The throttled work reads it back from the store together
            // with the sort column and direction, so a run that starts later uses the newest
            // stored text rather than the value this call received.
            _sealCheckFilterSettingsStore.StoreFilterText(filterText);

            _throttledExecution.Throttle(async () =>
                                         {
                                             FilterSettings filterSettings =
                                                 _sealCheckFilterSettingsStore.LoadFilterSettings();

                                             SealCheck[] sealChecks = await LoadSealChecksAsync();
                                             IEnumerable<SealCheck> filteredSealChecks =
                                                 ProcessSealChecks(sealChecks, filterSettings);

                                             // Filtering and sorting are done before dispatch;
                                             // only the view model callback goes through the
                                             // dispatcher.
                                             _dispatcher.Dispatch(() => { onLoadedSealChecks(filteredSealChecks); });
                                         });
        }

        private async void Start(Action<IEnumerable<SealCheckSortColumn>,
                                     IEnumerable<SortDirection>, FilterSettings>
                                     onInitialized,
                                 Action<IEnumerable<SealCheck>> onLoadedSealChecks,
                                 Action<IEnumerable<SealCheck>> onLoadedFilteredSealChecks)
        {
            // The settings are read once and used both for the initial view state and for
            // processing the first list, so the two agree.
            FilterSettings filterSettings = _sealCheckFilterSettingsStore.LoadFilterSettings();

            SealCheckSortColumn[] sortColumns = _sealCheckDomain.GetSortColumns();
            SortDirection[] sortDirections = _sealCheckDomain.GetSortDirections();

            // Sort options and settings reach the view model before the awaited load, so its
            // controls can be set up while the seal checks are still loading.
            onInitialized(sortColumns, sortDirections, filterSettings);

            SealCheck[] sealChecks = await LoadSealChecksAsync();
            IEnumerable<SealCheck> filteredSealChecks = ProcessSealChecks(sealChecks, filterSettings);

            // The unfiltered array goes out first, followed by the filtered and sorted sequence.
            onLoadedSealChecks(sealChecks);
            onLoadedFilteredSealChecks(filteredSealChecks);
        }

        private async Task<SealCheck[]> LoadSealChecksAsync()
        {
            IEnumerable<SealCheck> sealChecks = await _sealCheckRepository.GetAllSealChecksAsync();
            // The repository result is reused if it is already an array and copied once otherwise,
            // so the objects given ImageSource below are exactly the ones returned.
            SealCheck[] sealChecksArray = sealChecks as SealCheck[] ?? sealChecks.ToArray();

            foreach (SealCheck sealCheck in sealChecksArray)
            {
                string imageFilename = sealCheck.ImageFileName;

                // Image bytes are read for every seal check on each load, including checks that
                // the filter later drops.
                byte[] imageSource = _imageProvider.ReadImage(imageFilename);

                sealCheck.ImageSource = imageSource;
            }

            return sealChecksArray;
        }

        private IEnumerable<SealCheck> ProcessSealChecks(IEnumerable<SealCheck> sealChecks,
                                                         FilterSettings filterSettings)
        {
            // Filtering runs before sorting, so the sorter sees only the matching checks; both use
            // the same FilterSettings.
            sealChecks = _sealCheckFilter.FilterSealChecks(sealChecks, filterSettings);
            sealChecks = _sealCheckSorter.SortSealChecks(sealChecks, filterSettings);

            return sealChecks;
        }
    }
}
