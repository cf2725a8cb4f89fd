/*
 * Backs an assistant help step: the page hosts a view model that shows help images for one device
 * type and leads on to that type's next setup page. On navigation, the "type" parameter picks the
 * images from HelpImageLoader and is stored in _type. Both the next-page route lookup and the
 * per-type disable-help setting are keyed by it. The optional "hideNextButton" parameter controls
 * the Next button's visibility. The disable-help flag is read from the settings repository when
 * navigation starts and again when it completes, and setting the property writes it back.
 */
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.DeviceAppEvo.Views.Assistant.AssistantAddDeviceHelp;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Dorrivan.DeviceAppEvo.Extensions;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantAddDeviceHelp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssistantAddDeviceHelpPage : AssistantPageBase
    {
        public AssistantAddDeviceHelpPage(ISafeAreaInsetsService safeAreaInsetsService, IDisplayService displayService)
            : base(safeAreaInsetsService, displayService)
        {
            InitializeComponent();
        }
    }

    internal class AssistantAddDeviceHelpPageViewModel : ViewModelBase, IAssistantViewModel
    {
        private readonly HelpImageLoader _helpImageLoader;
        private readonly ISettingsRepository _settingsRepository;

        /// <summary>
        /// Maps a device type to a Prism navigation route. "MELAtherm" and "Premium" go to the same
        /// mode-selection page and pass their type on as a query value, while "MELAview" goes to
        /// its own page with no parameter.
        /// </summary>
        private readonly Dictionary<string, string> _navigationTargets = new Dictionary<string, string>()
        {
            {"MELAtherm", "AssistantSelectAddDeviceModePage?type=MELAtherm"},
            {"Premium", "AssistantSelectAddDeviceModePage?type=Premium"},
            {"MELAview", "AssistantConnectMelaviewModePage"},
        };

        private IEnumerable<HelpImage> _helpImages;
        private bool _isNextVisible = true;
        private bool _disableHelp;
        private string _type;

        public AssistantAddDeviceHelpPageViewModel(INavigationService navigationService, IStringLocalizer stringLocalizer, HelpImageLoader helpImageLoader, ISettingsRepository settingsRepository)
            : base(navigationService, stringLocalizer)
        {
            _helpImageLoader = helpImageLoader;
            _settingsRepository = settingsRepository;
            NavigatingTo += OnNavigatingTo;
            NavigatedTo += OnNavigatedTo;
        }

        public string Description => base["AssistantAddDeviceHelpPage_Description"];

        public IEnumerable<HelpImage> HelpImages
        {
            get => _helpImages;
            set => SetProperty(ref _helpImages, value);
        }

        public bool IsNextVisible
        {
            get => _isNextVisible;
            private set => SetProperty(ref _isNextVisible, value);
        }

        public bool IsPreviousVisible => true;
        public string NextCaption => this["Assistant_Next"];
        public Command NextCommand { get; private set; }
        public string PreviousCaption => this["Assistant_Previous"];
        public Command PreviousCommand { get; private set; }
        public string MainTitle => this["Assistant_Title"];
        public string Title => this["AssistantWelcomePage_AddDeviceManually"];

        public bool DisableHelp
        {
            get => _disableHelp;
            set
            {
                SetProperty(ref _disableHelp, value);
                // The setting key is derived from _type, so each device type keeps its own flag.
                // Assigning the property always saves the value, including when it was just loaded
                // from the repository.
                var setting = SettingsPropertyMapper.GetDisableHelpPropertyForType(_type);
                _settingsRepository.SetValue(setting, value);
            }
        }

        public Command ShowImageCommand { get; private set; }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for a type not listed above, and
        /// ArgumentNullException if no type was ever received.
        /// </summary>
        private string NextPage => _navigationTargets[_type];

        protected override void InitializeCommands()
        {
            PreviousCommand = new Command(OnPrevious);
            NextCommand = new Command(OnNext);
            // ShowImageCommand receives the image path as its command parameter.
            ShowImageCommand = new Command<string>(OnShowImage);
        }

        private void OnShowImage(string image)
        {
          // The path is placed as the ImagePath query value of the ImageView route.
          this.NavigateAsync($"ImageView?ImagePath={image}");
        }

        private void OnPrevious()
        {
            GoBackAsync();
        }

        private void OnNext() => this.NavigateAsync(NextPage);

        private void OnNavigatingTo(INavigationParameters parameters)
        {
            // Without a "type" parameter, the images and _type from any earlier navigation stay in
            // place.
            if (parameters.TryGetValue("type", out string type))
            {
                HelpImages = _helpImageLoader.GetHelpImages(type);
                _type = type;
            }

            // For example, hideNextButton=true gives IsNextVisible false. When the parameter is
            // absent, the else branch restores true, so a value hidden by an earlier navigation
            // does not persist.
            if (parameters.TryGetValue("hideNextButton", out bool hide))
            {
                IsNextVisible = hide == false;
            }
            else
            {
                IsNextVisible = true;
            }

            UpdateDisableHelpPropertyFromSettings();
        }

        private void OnNavigatedTo(INavigationParameters obj)
        {
            // Reads the flag again once navigation has completed, using the _type set in
            // OnNavigatingTo.
            UpdateDisableHelpPropertyFromSettings();
        }

        private void UpdateDisableHelpPropertyFromSettings()
        {
            var setting = SettingsPropertyMapper.GetDisableHelpPropertyForType(_type);
            DisableHelp = _settingsRepository.GetValue<bool>(setting);
        }
    }
}
