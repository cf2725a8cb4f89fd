/*
 * OnNavigatingTo keeps the device passed under "device" and raises a change for Designation, which
 * is computed from it. OnNext writes the custom name into that same object and goes back with it.
 * OnNext relies on a device having arrived first.
 */
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.DeviceAppEvo.Views.DeviceAdd;
using Dorrivan.Libs.App.Globalization.Contracts;
using Prism.Navigation;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantEditDeviceDesignation
{
    /// <summary>
    /// Gives the device to add a name of the user's own. It gets a copy of the device under
    /// "device" and hands it back under the same key; a blank name keeps the current one.
    /// </summary>
    public class AssistantEditDeviceDesignationPageViewModel : ViewModelBase, IAssistantViewModel
    {
        /// <summary>
        /// The instance received on navigation; it is changed in place and handed back.
        /// </summary>
        private DeviceToAddViewModel _device;
        private string _customDesignation;

        public AssistantEditDeviceDesignationPageViewModel(INavigationService navigationService, IStringLocalizer stringLocalizer)
            : base(navigationService, stringLocalizer)
        {
            // Subscribed in the constructor so the device is picked up while navigating to this
            // page.
            NavigatingTo += OnNavigatingTo;
        }

        /// <summary>
        /// Null until a device has arrived.
        /// </summary>
        public string Designation => _device?.Designation;

        public string CustomDesignation
        {
            get => _customDesignation;
            set => SetProperty(ref _customDesignation, value);
        }

        public string Description => this["AssistantSaveDevicePage_EnterCustomName"];
        public bool IsNextVisible => true;
        public bool IsPreviousVisible => true;
        public string NextCaption => this["Assistant_Next"];
        public Command NextCommand { get; private set; }
        public string PreviousCaption => this["Assistant_Previous"];
        public Command PreviousCommand { get; private set; }
        public string MainTitle => this["Assistant_Title"];
        public string Title => this["AssistantSaveDevicePage_Title"];

        protected override void InitializeCommands()
        {
            NextCommand = new Command(OnNext);
            PreviousCommand = new Command(() => GoBackAsync());
        }

        private void OnNavigatingTo(INavigationParameters parameters)
        {
            if (parameters.TryGetValue("device", out DeviceToAddViewModel device))
            {
                _device = device;
                // Designation has no backing field, so the binding only updates when told
                // explicitly.
                RaisePropertyChanged(nameof(Designation));
            }
        }

        private void OnNext()
        {
            // With "   " the current name stays; "Lab 2" replaces it. Names are not trimmed.
            if (!string.IsNullOrWhiteSpace(CustomDesignation))
            {
                _device.Designation = CustomDesignation;
            }

            // The previous page receives the changed device under the same key.
            GoBackAsync(new NavigationParameters { { "device", _device } });
        }
    }
}
