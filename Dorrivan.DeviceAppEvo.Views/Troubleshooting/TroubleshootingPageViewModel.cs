using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Acr.UserDialogs;
using Dorrivan.DeviceAppEvo.Devices.Contracts;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.Libs.App.Core;
using Dorrivan.Libs.App.Globalization.Contracts;
using Prism.Navigation;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Troubleshooting
{
    /// <summary>
    /// The device error list. Loading, syncing and filtering are raised as events; the matching
    /// errors come back through OnLoadedDeviceErrors. The device type picker shows full type names,
    /// while the filter works on the troubleshooting shorthand the errors carry.
    /// </summary>
    public class TroubleshootingPageViewModel : ViewModelBase, ITroubleshootingViewModel
    {
        private readonly IssueViewModelFactory _issueViewModelFactory;
        private readonly IDeviceTypeMapper _deviceTypeMapper;

        /// <summary>
        /// Full type name to troubleshooting shorthand of every device type seen so far.
        /// </summary>
        private readonly Dictionary<string, string> _shorthands = new Dictionary<string, string>();

        private bool _isBusy;
        private bool _hasLocalItems;
        private string _errorCode;
        private string _selectedDeviceType;
        private IEnumerable<IssueViewModel> _matchingIssues;
        private IssueViewModel _selectedItem;

        public TroubleshootingPageViewModel(INavigationService navigationService, IStringLocalizer stringLocalizer,
            IUserDialogs userDialogs, IssueViewModelFactory issueViewModelFactory, IDeviceTypeMapper deviceTypeMapper)
            : base(navigationService, stringLocalizer, userDialogs)
        {
            _issueViewModelFactory = issueViewModelFactory;
            _deviceTypeMapper = deviceTypeMapper;

            NavigatingTo += parameters => Start?.Invoke();
            NavigatedTo += OnNavigatedTo;
            DeviceTypes = new ObservableCollection<string> { this["MissingValue"] };
        }

        public event Action Start;
        public event Action SyncDeviceErrors;
        public event Action<string> FilterByErrorCode;
        public event Action<string> FilterByDeviceType;

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                SetProperty(ref _isBusy, value);
                RaisePropertyChanged(nameof(ShowEmptyView));
            }
        }

        public bool HasLocalItems
        {
            get => _hasLocalItems;
            private set
            {
                SetProperty(ref _hasLocalItems, value);
                RaisePropertyChanged(nameof(EmptyListPlaceholderDescription));
                RaisePropertyChanged(nameof(EmptyListPlaceholderActionDescription));
            }
        }

        public string ErrorCode
        {
            get => _errorCode;
            set => SetProperty(ref _errorCode, value, () => FilterByErrorCode?.Invoke(value));
        }

        /// <summary>
        /// "All" first, then the full names of the device types in the order seen. The list only
        /// grows, so that the picker keeps its selection.
        /// </summary>
        public ObservableCollection<string> DeviceTypes { get; }

        /// <summary>
        /// A full type name; "All" or null filters by no device type.
        /// </summary>
        public string SelectedDeviceType
        {
            get => _selectedDeviceType;
            set => SetProperty(ref _selectedDeviceType, value, () => FilterByDeviceType?.Invoke(ToShorthand(value)));
        }

        public IEnumerable<IssueViewModel> MatchingIssues
        {
            get => _matchingIssues;
            private set
            {
                SetProperty(ref _matchingIssues, value);
                RaisePropertyChanged(nameof(ShowListView));
                RaisePropertyChanged(nameof(ShowEmptyView));
            }
        }

        public IssueViewModel SelectedItem
        {
            get => _selectedItem;
            set => SetProperty(ref _selectedItem, value);
        }

        public bool ShowListView => MatchingIssues?.Any() == true;

        public bool ShowEmptyView => !IsBusy && !ShowListView;

        /// <summary>
        /// Without local data the list asks for a sync; with it, nothing matched the filters.
        /// </summary>
        public string EmptyListPlaceholderDescription =>
            HasLocalItems ? this["Troubleshooting_NoMatchingIssues"] : this["Troubleshooting_NoLocalItems"];

        public string EmptyListPlaceholderActionDescription => HasLocalItems ? null : this["Troubleshooting_Sync"];

        public Command SyncCommand { get; private set; }

        public Command ScanQrCodeCommand { get; private set; }

        public Command ClickCommand { get; private set; }

        public void OnHasLocalItems(bool hasLocalItems)
        {
            HasLocalItems = hasLocalItems;
        }

        public void OnLoadedDeviceErrors(IEnumerable<DeviceError> deviceErrors)
        {
            var issues = deviceErrors.Select(_issueViewModelFactory.FromDeviceError).ToArray();
            foreach (var issue in issues)
            {
                AddDeviceType(issue.DeviceLongName, issue.Device);
            }

            // A sync that brought errors leaves local data behind.
            HasLocalItems |= issues.Any();
            MatchingIssues = issues;

            // A sync ends here; its integration reports no busy state of its own.
            IsBusy = false;
        }

        /// <summary>
        /// Shows the stored filters without raising them again.
        /// </summary>
        public void OnLoadedFilters(string errorCode, string deviceType)
        {
            _errorCode = errorCode;
            RaisePropertyChanged(nameof(ErrorCode));

            _selectedDeviceType = null;
            if (!string.IsNullOrEmpty(deviceType))
            {
                _selectedDeviceType = _deviceTypeMapper.GetMappingByTroubleshootingShorthand(deviceType).FullTypeName;
                AddDeviceType(_selectedDeviceType, deviceType);
            }

            RaisePropertyChanged(nameof(SelectedDeviceType));
        }

        public void OnSyncError()
        {
            IsBusy = false;
            UserDialogs.Alert(this["Troubleshooting_SyncFailed"]);
        }

        protected override void InitializeCommands()
        {
            SyncCommand = new Command(OnSync);
            ScanQrCodeCommand = new Command(() => NavigateAsync("ScanIssuePage"));
            ClickCommand = new Command<IssueViewModel>(OnClick);
        }

        private void OnSync()
        {
            IsBusy = true;
            SyncDeviceErrors?.Invoke();
        }

        private void OnClick(IssueViewModel issueViewModel)
        {
            NavigateAsync("IssueSolutionPage", new NavigationParameters { { "IssueViewModel", issueViewModel } });
        }

        /// <summary>
        /// The scan shortcut opens the page with scan=true, which goes on to the scanner.
        /// </summary>
        private void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.TryGetValue("scan", out bool scan) && scan)
            {
                NavigateAsync("ScanIssuePage");
            }
        }

        private void AddDeviceType(string fullTypeName, string shorthand)
        {
            if (!string.IsNullOrEmpty(fullTypeName) && !_shorthands.ContainsKey(fullTypeName))
            {
                _shorthands.Add(fullTypeName, shorthand);
                DeviceTypes.Add(fullTypeName);
            }
        }

        private string ToShorthand(string fullTypeName)
        {
            return fullTypeName != null && _shorthands.TryGetValue(fullTypeName, out var shorthand) ? shorthand : null;
        }
    }
}
