/*
 * Backs a list page of seal checks, handling selection, search, sorting, deletion, sharing,
 * archiving and adding through a photo. The view model does not load or change data itself. It
 * raises events such as Start, SearchSealCheck, ChangeSortColumn and DeleteSealChecks for its
 * subscribers, and they report back through public callbacks like OnInitialized,
 * OnLoadedSealChecks, OnLoadedFilteredSealChecks and OnTakenPhoto. Selection lives on the
 * SelectableSealCheck items, and one selected item puts the page in selection mode, which switches
 * the bar color through IBarStateService. OnInitialized must run before a sort picker value is
 * set, because the text-to-enum maps are built there.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.DeviceAppEvo.Extensions;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.DeviceAppEvo.SealCheckServices.Contracts;
using Dorrivan.DeviceAppEvo.Views.Assistant;
using Dorrivan.DeviceAppEvo.Views.BarColor;
using Dorrivan.DeviceAppEvo.Views.Support;
using Dorrivan.Libs.App.Communication.Contracts;
using Dorrivan.Libs.App.Globalization.Contracts;
using Prism.AppModel;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using Command = Xamarin.Forms.Command;

namespace Dorrivan.DeviceAppEvo.Views.SealCheck
{
    /// <summary>
    /// Takes part in the photo and sharing flows by implementing their callback interfaces, which
    /// the camera and share code call once they finish.
    /// </summary>
    public class SealCheckListPageViewModel : ViewModelBase, ITakePhotoViewModel, IShareSealChecksViewModel
    {
        private readonly IBarStateService _barStateService;
        private readonly IDeviceService _deviceService;
        private readonly ISettingsRepository _settingsRepository;
        private readonly AssistantModeProvider _assistantModeProvider;
        /// <summary>
        /// Written only through BarBackgroundColor, whose setter drops new values while the in-page
        /// activity indicator is showing.
        /// </summary>
        private Color _barBackgroundColor;

        private bool _hasSealChecks;

        private bool _isBusy;

        private bool _searchBarVisible;
        private string _searchText;
        private ObservableCollection<SelectableSealCheck> _selectableSealChecks;
        private string _selectedSortColumn;
        private string _selectedSortDirection;

        private bool _showInPageActivityIndicator;

        /// <summary>
        /// Maps each localized sort label shown in the picker back to its enum value. It is built
        /// once in SetUpSortColumns, and two columns with the same localized text would make
        /// ToDictionary throw there.
        /// </summary>
        private Dictionary<string, SealCheckSortColumn> _sortColumnInverseMappings;
        private string[] _sortColumns;
        private Dictionary<string, SortDirection> _sortDirectionInverseMappings;
        private string[] _sortDirections;

        /// <summary>
        /// Mirrors ShowInPageActivityIndicator, so the bar keeps its color while the indicator is
        /// visible.
        /// </summary>
        private bool _suspendSetBarBackgroundColor;

        public SealCheckListPageViewModel(INavigationService navigationService,
            IStringLocalizer stringLocalizer,
            IUserDialogs userDialogs,
            IBarStateService barStateService,
            IDeviceService deviceService,
            ISettingsRepository settingsRepository,
            AssistantModeProvider assistantModeProvider) :
            base(navigationService, stringLocalizer, userDialogs)
        {
            _barStateService = barStateService;
            _deviceService = deviceService;
            _settingsRepository = settingsRepository;
            _assistantModeProvider = assistantModeProvider;

            // Start is raised on every NavigatingTo, and the flags passed in are read later, in
            // OnNavigatedTo.
            NavigatingTo += OnNavigatingTo;
            NavigatedTo += OnNavigatedTo;
            
            // The handler gets the view model as a parameter instead of capturing this, and copies
            // each color the service reports into BarBackgroundColor.
            _barStateService.BarColorUpdated += WeakEventHandler<Color>.Create(this, (viewModel, color) => viewModel.BarBackgroundColor = color);
        }

        /// <summary>
        /// These are outgoing requests. Each Invoke helper raises its event with a null check, so
        /// nothing happens when no one has subscribed.
        /// </summary>
        public event Action<IEnumerable<Core.SealCheck>> ArchiveSealChecks;
        public event Action<SealCheckSortColumn> ChangeSortColumn;
        public event Action<SortDirection> ChangeSortDirection;
        public event Action ContinueArchiveSealChecks;
        public event Action<IEnumerable<Core.SealCheck>> DeleteSealChecks;
        public event Action<string> SearchSealCheck;
        public event Action<IEnumerable<Core.SealCheck>> ShareSealChecks;

        public event Action Start;
        public event Action TakePhoto;

        public Command AddCommand { get; private set; }

        public Command ArchiveCommand { get; private set; }

        /// <summary>
        /// Is false when the list is null or empty, and true as soon as one item has Selected set.
        /// </summary>
        public bool AreSealChecksSelected => SelectableSealChecks?.Any(
            sealCheck => sealCheck.Selected) == true;

        public Color BarBackgroundColor
        {
            get => _barBackgroundColor;
            private set
            {
                // While suspended, incoming colors are dropped rather than stored, so they are not
                // applied later either.
                if (_suspendSetBarBackgroundColor)
                {
                    return;
                }
                
                SetProperty(ref _barBackgroundColor, value);
            }
        }

        public Command DeleteCommand { get; private set; }

        public Command DeleteSingleCommand { get; private set; }

        public bool HasSealChecks
        {
            get => _hasSealChecks;
            private set => SetProperty(ref _hasSealChecks, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                // On Android, busy shows a full-screen loading dialog with a black mask and no
                // title. Other platforms use the in-page indicator, which also changes the bar
                // color. These side effects run on every assignment, even when the value does not
                // change, because SetProperty comes last.
                if (_deviceService.RuntimePlatform == RuntimePlatform.Android)
                {
                    if (value)
                    {
                        UserDialogs.ShowLoading(string.Empty, MaskType.Black);
                    }
                    else
                    {
                        UserDialogs.HideLoading();
                    }
                }
                else
                {
                    ShowInPageActivityIndicator = value;
                }
                
                SetProperty(ref _isBusy, value);
            }
        }

        public bool SearchBarVisible
        {
            get => _searchBarVisible;
            private set => SetProperty(ref _searchBarVisible, value);
        }

        public string SearchText
        {
            get => _searchText;
            // Each new text is passed to SearchSealCheck through the change callback, so the
            // subscriber filters the list while the user types.
            set => SetProperty(ref _searchText, value, () => InvokeSearchSealCheck(value));
        }

        public ObservableCollection<SelectableSealCheck> SelectableSealChecks
        {
            get => _selectableSealChecks;
            internal set => SetProperty(ref _selectableSealChecks, value);
        }

        public Command ToggleSelectCommand { get; private set; }

        public string SelectedSortColumn
        {
            get => _selectedSortColumn;
            // The picker's text is turned back into an enum value before it is raised. A null text
            // becomes DateCreated.
            set => SetProperty(ref _selectedSortColumn, value,
                () => InvokeChangeSortColumn(MapSortColumnTextToEnumValue(value)));
        }

        public string SelectedSortDirection
        {
            get => _selectedSortDirection;
            set => SetProperty(ref _selectedSortDirection, value,
                () => InvokeChangeSortDirection(MapSortDirectionTextToEnumValue(value)));
        }

        public Command ShareCommand { get; private set; }

        public bool ShowInPageActivityIndicator
        {
            get => _showInPageActivityIndicator;
            set
            {
                SetProperty(ref _showInPageActivityIndicator, value);
                
                // The flag is set before the bar color is requested, so a color reported back for
                // ActivityVisible is not stored while the indicator is on.
                _suspendSetBarBackgroundColor = value;
                _barStateService.SetBarColor(value ? BarState.ActivityVisible : BarState.None);
            }
        }

        public Command LongPressCommand { get; private set; }

        /// <summary>
        /// The selection actions appear only in selection mode.
        /// </summary>
        public bool ShowSealCheckActions => AreSealChecksSelected;

        /// <summary>
        /// The search button is hidden when the list is empty and during selection mode.
        /// </summary>
        public bool ShowSearchButton => HasAnySealChecks && !AreSealChecksSelected;

        public Command SingleTapCommand { get; private set; }

        public string[] SortColumns
        {
            get => _sortColumns;
            private set => SetProperty(ref _sortColumns, value);
        }

        public string[] SortDirections
        {
            get => _sortDirections;
            private set => SetProperty(ref _sortDirections, value);
        }

        public Command ToggleSearchBarCommand { get; private set; }

        private bool HasAnySealChecks => SelectableSealChecks?.Any() == true;

        /// <summary>
        /// Clears the selection and bar color, then shows a two-second confirmation toast.
        /// </summary>
        public void OnArchiveSealChecksFinished()
        {
            EndSelectionMode();

            UserDialogs.Toast(this["SealCheckArchivingCompleted"], TimeSpan.FromSeconds(2));
        }

        public void OnArchiveSealChecksFailed(SendSealCheckError sendSealCheckError)
        {
            EndSelectionMode();

            UserDialogs.HideLoading();
            // The message key is the enum type name, an underscore and the error member's name, so
            // each error needs its own localized entry.
            UserDialogs.Alert(this[$"{nameof(SendSealCheckError)}_{sendSealCheckError}"]);
        }

        /// <summary>
        /// Column setup, direction setup and search text setup run in that order. SetUpSearchText
        /// assigns SearchText through its property, so this call also raises SearchSealCheck with
        /// the saved filter text.
        /// </summary>
        public void OnInitialized(IEnumerable<SealCheckSortColumn> sortColumns,
            IEnumerable<SortDirection> sortDirections, FilterSettings filterSettings)
        {
            SetUpSortColumns(sortColumns, filterSettings);
            SetUpSortDirections(sortDirections, filterSettings);
            SetUpSearchText(filterSettings);

            RaisePropertyChangedForToolbarItems();
        }

        public void OnLoadedFilteredSealChecks(IEnumerable<Core.SealCheck> sealChecks)
        {
            // The ObservableCollection constructor enumerates the lazy selection while
            // SelectableSealChecks still holds the old list, so IsSealCheckSelected carries over
            // existing selections by Id. Items that dropped out of the filtered result lose their
            // selection.
            SelectableSealChecks = new ObservableCollection<SelectableSealCheck>(ToSelectableSealChecks(sealChecks));

            // This path can only turn HasSealChecks on. Only OnLoadedSealChecks turns it off, so
            // an empty filter result does not make the page look as if no seal checks exist.
            if (HasSealChecks == false && SelectableSealChecks.Any())
            {
                HasSealChecks = true;
            }

            UpdateSelectionMode();
            RaisePropertyChangedForToolbarItems();
        }

        public void OnLoadedSealChecks(IEnumerable<Core.SealCheck> sealChecks)
        {
            // Is set from the unfiltered load, true when at least one seal check exists.
            HasSealChecks = sealChecks.Any();
        }

        public void OnMelaviewDetectionFailed()
        {
            var navigationParameters = new NavigationParameters
            {
                {"AssistantMode", AssistantMode.ConnectMelaviewToArchiveSealChecks},
                {"type", "MELAview"}
            };

            // When the DisableMelaviewConnectivityHelp setting is true, the help page is skipped
            // and the connect page opens directly.
            var pageName = _settingsRepository.GetValue<bool>("DisableMelaviewConnectivityHelp")
                ? "AssistantConnectMelaviewModePage"
                : "AssistantAddDeviceHelpPage";

            // The assistant mode is stored on the shared provider as well as passed as a
            // navigation parameter.
            _assistantModeProvider.AssistantMode = AssistantMode.ConnectMelaviewToArchiveSealChecks;
            NavigateAsync(pageName, navigationParameters);
        }

        public void OnShareSealChecksCompleted()
        {
            UnselectAllSealChecks();
        }

        /// <summary>
        /// Ends the add flow that OnAdd started. Busy and the bar color are cleared before the add
        /// page opens with the captured bytes under "image".
        /// </summary>
        public void OnTakenPhoto(byte[] imageData)
        {
            IsBusy = false;
            ResetBarColor();

            var navigationParameters = new NavigationParameters
            {
                {"image", imageData}
            };

            NavigateAsync("SealCheckAddPage", navigationParameters);
        }

        /// <summary>
        /// Each outcome of the photo flow clears the IsBusy state that OnAdd set, so the loading
        /// indicator never stays on.
        /// </summary>
        public void TakePhotoCanceled()
        {
            IsBusy = false;
        }

        public void TakePhotoException(Exception e)
        {
            IsBusy = false;
        }

        public void TakePhotoPermissionCannotBeGranted()
        {
            IsBusy = false;

            UserDialogs.Alert(this["RequestPermissionsFromSettings_Camera"]);
        }

        public void TakePhotoPermissionDenied()
        {
            IsBusy = false;

            UserDialogs.Toast(this["Toast_CameraPermissionNotGranted"], TimeSpan.FromSeconds(2));
        }

        protected override void InitializeCommands()
        {
            // The generic commands receive the tapped list item as their parameter, and the others
            // act on the current selection.
            ToggleSelectCommand = new Command<SelectableSealCheck>(OnToggleSelect);
            AddCommand = new Command(OnAdd);
            ToggleSearchBarCommand = new Command(ToggleSearchBar);
            ShareCommand = new Command(OnShare);
            ArchiveCommand = new Command(OnArchive);
            DeleteCommand = new Command(OnDelete);
            DeleteSingleCommand = new Command<SelectableSealCheck>(OnDeleteSingle);
            SingleTapCommand = new Command<SelectableSealCheck>(OnSingleTap);
            LongPressCommand = new Command<SelectableSealCheck>(OnLongPress);
        }

        private static SelectableSealCheck ToSelectableSealCheck(Core.SealCheck sealCheck, bool isSealCheckSelected)
        {
            return new SelectableSealCheck { SealCheck = sealCheck, Selected = isSealCheckSelected };
        }

        private void OnLongPress(SelectableSealCheck selectableSealCheck)
        {
            OnToggleSelect(selectableSealCheck);
        }

        /// <summary>
        /// An empty list resolves to false without a dialog. This also keeps
        /// GetDeleteSealChecksMessage from reading index 0 of an empty list.
        /// </summary>
        private Task<bool> ConfirmDeletion(List<Core.SealCheck> selectedSealChecksToDelete)
        {
            return selectedSealChecksToDelete.Any()
                ? UserDialogs.ConfirmAsync(GetDeleteSealChecksMessage(selectedSealChecksToDelete),
                    okText: this["Yes"], cancelText: this["No"])
                : Task.FromResult(false);
        }

        /// <summary>
        /// UnselectAllSealChecks already updates the bar and the toolbar. This adds the
        /// AreSealChecksSelected notification so bindings leave selection mode.
        /// </summary>
        private void EndSelectionMode()
        {
            UnselectAllSealChecks();
            UpdateBarBackgroundForSelectionMode();
            RaisePropertyChanged(nameof(AreSealChecksSelected));
            RaisePropertyChangedForToolbarItems();
        }

        /// <summary>
        /// With more than one item the plural text gets the count, for example 3. With exactly one,
        /// the singular text gets that item's DateCreated in the culture's short date pattern "d".
        /// </summary>
        private string GetDeleteSealChecksMessage(IList<Core.SealCheck> selectedSealChecksToDelete)
        {
            var selectedSealChecksCount = selectedSealChecksToDelete.Count();
            if (selectedSealChecksCount > 1)
            {
                return string.Format(this["SealChecksDeleteVerify"], selectedSealChecksCount);
            }

            return string.Format(this["SealCheckDeleteVerify"],
                selectedSealChecksToDelete[0].DateCreated.ToString("d"));
        }

        /// <summary>
        /// The result is lazy, so callers call ToList to fix the selection before awaiting or
        /// handing it to subscribers.
        /// </summary>
        private IEnumerable<Core.SealCheck> GetSelectedSealChecks()
        {
            return SelectableSealChecks.Where(selectableSealCheck => selectableSealCheck.Selected)
                .Select(selectableSealCheck => selectableSealCheck.SealCheck);
        }

        private void InvokeArchiveSealChecks(List<Core.SealCheck> selectedSealChecks)
        {
            ArchiveSealChecks?.Invoke(selectedSealChecks);
        }

        private void InvokeChangeSortColumn(SealCheckSortColumn sortColumn)
        {
            ChangeSortColumn?.Invoke(sortColumn);
        }

        private void InvokeChangeSortDirection(SortDirection sortDirection)
        {
            ChangeSortDirection?.Invoke(sortDirection);
        }

        private void InvokeContinueArchiveSealChecks()
        {
            ContinueArchiveSealChecks?.Invoke();
        }

        private void InvokeDeleteSealChecks(IEnumerable<Core.SealCheck> sealChecks)
        {
            DeleteSealChecks?.Invoke(sealChecks);
        }

        private void InvokeSearchSealCheck(string searchText)
        {
            SearchSealCheck?.Invoke(searchText);
        }

        private void InvokeShareSealChecks(IEnumerable<Core.SealCheck> sealChecks)
        {
            ShareSealChecks?.Invoke(sealChecks);
        }

        private void InvokeStart()
        {
            Start?.Invoke();
        }

        private void InvokeTakePhoto()
        {
            TakePhoto?.Invoke();
        }

        /// <summary>
        /// The action runs only when the parameter is present and is the boolean true. A missing or
        /// false parameter does nothing.
        /// </summary>
        private void IsFlagSet(INavigationParameters parameters, string parameterName, Action onIsFlagSet)
        {
            if (parameters.TryGetValue(parameterName, out bool isFlagSet) && isFlagSet)
            {
                onIsFlagSet();
            }
        }

        /// <summary>
        /// Looks the Id up in the collection currently assigned, and returns false when that
        /// collection is null.
        /// </summary>
        private bool IsSealCheckSelected(int sealCheckId)
        {
            return SelectableSealChecks?.Any(sealCheck => sealCheck.Selected &&
                                                          sealCheck.SealCheck.Id == sealCheckId) == true;
        }

        /// <summary>
        /// DateCreated uses a shorter label key. Every other column uses its enum member name as
        /// the localization key.
        /// </summary>
        private string LocalizeSortColumn(SealCheckSortColumn sortColumn)
        {
            if (sortColumn == SealCheckSortColumn.DateCreated)
            {
                return this["DateCreatedShort"];
            }

            return this[$"{sortColumn}"];
        }

        private string LocalizeSortDirection(SortDirection sortDirection)
        {
            // The key is the enum type name followed by the member name, so Ascending is looked up
            // as "SortDirectionAscending".
            return this[$"{nameof(SortDirection)}{sortDirection}"];
        }

        /// <summary>
        /// Any text other than null must be a label produced by LocalizeSortColumn, otherwise the
        /// dictionary lookup throws KeyNotFoundException.
        /// </summary>
        private SealCheckSortColumn MapSortColumnTextToEnumValue(string sortColumn)
        {
            // Selected index of pickers is set to -1 on some devices
            // See https://bugzilla.xamarin.com/show_bug.cgi?id=30913
            // See 29.01.2019/1.8.2: https://docs.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/version-history
            // When iOS 12 reset picker value = can't select same value
            return sortColumn == null ? SealCheckSortColumn.DateCreated : _sortColumnInverseMappings[sortColumn];
        }

        private SortDirection MapSortDirectionTextToEnumValue(string sortDirection)
        {
            // A null picker value falls back to Ascending. Other text must exist in the direction
            // map built by SetUpSortDirections.
            return sortDirection == null ? SortDirection.Ascending : _sortDirectionInverseMappings[sortDirection];
        }

        /// <summary>
        /// Leaves selection mode, resets the bar and sets busy before asking for a photo. The
        /// result comes back through OnTakenPhoto or one of the TakePhoto callbacks, and each of
        /// them clears busy.
        /// </summary>
        private void OnAdd()
        {
            EndSelectionMode();
            _barStateService.SetBarColor(BarState.None);

            IsBusy = true;

            InvokeTakePhoto();
        }

        private void OnArchive()
        {
            InvokeArchiveSealChecks(GetSelectedSealChecks().ToList());
        }

        /// <summary>
        /// The selection is copied before the confirmation is awaited, so the items that get
        /// deleted are exactly those named in the dialog.
        /// </summary>
        private async void OnDelete()
        {
            var selectedSealChecksToDelete = GetSelectedSealChecks().ToList();
            if (await ConfirmDeletion(selectedSealChecksToDelete))
            {
                InvokeDeleteSealChecks(selectedSealChecksToDelete);
            }
        }

        private async void OnDeleteSingle(SelectableSealCheck sealCheckToDelete)
        {
            // Deletes the swiped item on its own, whatever else is selected.
            var sealChecksToDelete = new List<Core.SealCheck> { sealCheckToDelete.SealCheck };
            if (await ConfirmDeletion(sealChecksToDelete))
            {
                InvokeDeleteSealChecks(sealChecksToDelete);
            }
        }

        private void OnNavigatedTo(INavigationParameters parameters)
        {
            // if we get back to the page we will be back in non selection mode, so update the background correctly
            UpdateBarBackgroundForSelectionMode();

            // The flags are checked in order: archive, then update, then add. Several can fire on
            // the same arrival.
            IsFlagSet(parameters, "archive", InvokeContinueArchiveSealChecks);
            IsFlagSet(parameters, "update", InvokeStart);
            // Adding waits 150 milliseconds before starting the camera flow, and IsBusy is set
            // first so the indicator shows during the wait.
            IsFlagSet(parameters, "add", async () => await AddSealCheckDelayed(TimeSpan.FromMilliseconds(150)));
        }

        private async Task AddSealCheckDelayed(TimeSpan delay)
        {
            IsBusy = true;

            await Task.Delay(delay);

            // OnAdd sets IsBusy again, which on Android calls ShowLoading a second time.
            OnAdd();
        }

        private void OnNavigatingTo(INavigationParameters parameters)
        {
            // Start is raised before every arrival. The "update" flag in OnNavigatedTo raises it
            // once more after arrival.
            InvokeStart();
        }


        /// <summary>
        /// Toolbar notifications come after the selection mode update, so both read the new
        /// AreSealChecksSelected value.
        /// </summary>
        private void OnToggleSelect(SelectableSealCheck selectableSealCheck)
        {
            ToggleSelection(selectableSealCheck);
            UpdateSelectionMode();
            RaisePropertyChangedForToolbarItems();
        }

        private void OnShare()
        {
            var sealChecks = new List<Core.SealCheck>(GetSelectedSealChecks());

            InvokeShareSealChecks(sealChecks);
        }

        private void OnSingleTap(SelectableSealCheck sealCheck)
        {
            // A tap toggles selection while in selection mode. Otherwise it opens the detail page
            // for that seal check.
            if (AreSealChecksSelected)
            {
                OnToggleSelect(sealCheck);
            }
            else
            {
                var navigationParameters = new NavigationParameters
                {
                    {"SealCheck", sealCheck.SealCheck}
                };

                NavigateAsync("SealCheckDetailPage", navigationParameters);
            }
        }

        private void RaisePropertyChangedForToolbarItems()
        {
            RaisePropertyChanged(nameof(ShowSearchButton));
            RaisePropertyChanged(nameof(ShowSealCheckActions));
        }

        private void ResetBarColor()
        {
            _barStateService.SetBarColor(BarState.None);
        }

        private void SetUpSearchText(FilterSettings filterSettings)
        {
            // The search bar starts visible only when the saved filter text contains something
            // other than whitespace.
            SearchBarVisible = !string.IsNullOrWhiteSpace(filterSettings.FilterText);
            SearchText = filterSettings.FilterText;
        }


        /// <summary>
        /// The picker items and the reverse map are built only on the first call, and later calls
        /// just restore the selected value. The backing field is written directly so that setting
        /// up the initial value does not raise ChangeSortColumn.
        /// </summary>
        private void SetUpSortColumns(IEnumerable<SealCheckSortColumn> sortColumns, FilterSettings filterSettings)
        {
            if (SortColumns == null)
            {
                // Reuses the input when it is already an array, so a lazy sequence is enumerated
                // only once for both the labels and the map.
                var sortColumnArray = sortColumns as SealCheckSortColumn[] ?? sortColumns.ToArray();
                SortColumns = sortColumnArray.Select(LocalizeSortColumn).ToArray();
                _sortColumnInverseMappings = sortColumnArray.Select(sortColumn =>
                        new {SortColumn = sortColumn, Text = LocalizeSortColumn(sortColumn)})
                    .ToDictionary(o => o.Text, o => o.SortColumn);
            }

            _selectedSortColumn = LocalizeSortColumn(filterSettings.SortColumn);
            RaisePropertyChanged(nameof(SelectedSortColumn));
        }

        private void SetUpSortDirections(IEnumerable<SortDirection> sortDirections, FilterSettings filterSettings)
        {
            if (SortDirections == null)
            {
                var sortDirectionArray = sortDirections as SortDirection[] ?? sortDirections.ToArray();
                SortDirections = sortDirectionArray.Select(LocalizeSortDirection).ToArray();
                _sortDirectionInverseMappings =
                    sortDirectionArray.ToDictionary(LocalizeSortDirection, sortDirection => sortDirection);
            }

            // This also bypasses the setter, so ChangeSortDirection is not raised during setup.
            // The notification then updates the picker.
            _selectedSortDirection = LocalizeSortDirection(filterSettings.SortDirection);
            RaisePropertyChanged(nameof(SelectedSortDirection));
        }

        private void ToggleSearchBar()
        {
            // Clearing the text raises SearchSealCheck with an empty string, so the filter is
            // removed before the bar toggles.
            if (!string.IsNullOrWhiteSpace(SearchText))
            {
                SearchText = string.Empty;
            }

            SearchBarVisible = !SearchBarVisible;
        }

        private void ToggleSelection(SelectableSealCheck selectableSealCheck)
        {
            selectableSealCheck.Selected = !selectableSealCheck.Selected;
        }

        private IEnumerable<SelectableSealCheck> ToSelectableSealChecks(IEnumerable<Core.SealCheck> sealChecks)
        {
            // Is evaluated lazily, so IsSealCheckSelected checks whichever collection is assigned
            // when the result is enumerated.
            return sealChecks.Select(sealCheck => ToSelectableSealCheck(sealCheck, IsSealCheckSelected(sealCheck.Id)));
        }

        private void UnselectAllSealChecks()
        {
            // Does nothing when no list has been loaded yet.
            foreach (var sealCheck in SelectableSealChecks ?? Enumerable.Empty<SelectableSealCheck>())
            {
                sealCheck.Selected = false;
            }
            
            UpdateBarBackgroundForSelectionMode();
            RaisePropertyChangedForToolbarItems();
        }

        private void UpdateSelectionMode()
        {
            RaisePropertyChanged(nameof(AreSealChecksSelected));
            UpdateBarBackgroundForSelectionMode();
        }

        private void UpdateBarBackgroundForSelectionMode()
        {
            // The bar uses NonDorrivanColored while any item is selected, and None otherwise.
            _barStateService.SetBarColor(AreSealChecksSelected ? BarState.NonDorrivanColored : BarState.None);
        }
    }
}
