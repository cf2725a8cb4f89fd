/*
 * Backs an assistant step that offers two ways to add a device: scanning a QR code or entering an
 * IP address. On navigation, a "type" parameter is stored and mapped to a per-type settings key,
 * and that key's boolean decides whether the help link shows. Opening help writes false to the
 * same key and then navigates to help for the stored type.
 */
using System;
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.DeviceAppEvo.Extensions;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.DeviceAppEvo.Views.Assistant.AssistantAddDeviceHelp;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Prism.Navigation;
using Unity;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantSelectAddDeviceMode {
	class AssistantSelectAddDeviceModePageViewModel : ViewModelBase, IAssistantViewModel {
		private readonly IPermissionChecker _cameraPermissionChecker;
		private readonly ISettingsRepository _settingsRepository;
		/// <summary>
		/// Set only from the "type" navigation parameter; used both to build the settings key and
		/// in the help page query string.
		/// </summary>
		private string _deviceType;
		private bool _showHelpLink;

		public AssistantSelectAddDeviceModePageViewModel(
			INavigationService navigationService,
			IStringLocalizer stringLocalizer,
			[Unity.Dependency("CameraPermissionChecker")] IPermissionChecker cameraPermissionChecker,
			ISettingsRepository settingsRepository)
			: base(navigationService, stringLocalizer) {
			_cameraPermissionChecker = cameraPermissionChecker;
			_settingsRepository = settingsRepository;
			NavigatingTo += OnNavigatingTo;
		}

		public string Description {
			get { return this["AssistantSelectAddDeviceModePage_Description"]; }
		}

		public Command EnterIpAddressCommand { get; private set; }

		/// <summary>
		/// With no next step and no command behind it, the page is left only through its own
		/// commands or by going back.
		/// </summary>
		public bool IsNextVisible {
			get { return false; }
		}

		public bool IsPreviousVisible {
			get { return true; }
		}

		public string MainTitle {
			get { return this["Assistant_Title"]; }
		}

		public string NextCaption {
			get { return String.Empty; }
		}

		public Command NextCommand {
			get { return null; }
		}

		public string PreviousCaption {
			get { return this["Assistant_Previous"]; }
		}

		public Command PreviousCommand { get; private set; }

		public Command ScanQrCodeCommand { get; private set; }

		public Command ShowHelpCommand { get; private set; }

		public bool ShowHelpLink {
			get { return _showHelpLink; }
			set { SetProperty(ref _showHelpLink, value); }
		}

		public string Title {
			get { return this["AssistantWelcomePage_AddDeviceManually"]; }
		}

		protected override void InitializeCommands() {
			PreviousCommand = new Command(OnPrevious);
			ScanQrCodeCommand = new Command(OnScanQrCode);
			EnterIpAddressCommand = new Command(OnEnterIpAddress);
			ShowHelpCommand = new Command(OnShowHelp);
		}

		private void OnEnterIpAddress() {
			NavigateAsync("AssistantEnterIpAddressPage");
		}

		private void OnPrevious() {
			GoBackAsync();
		}

		private void OnScanQrCode() {
			// Without camera permission, the user goes to the permission request page instead of
			// straight to the scanner.
			NavigateAsync(
				_cameraPermissionChecker.HasPermission
					? "AssistantScanQrCodePage"
					: "AssistantRequestCameraPermissionPage");
		}

		private void OnShowHelp() {
			string property = SettingsPropertyMapper.GetDisableHelpPropertyForType(_deviceType);
			// Written for the type stored at navigation time, so a later visibility lookup for
			// that type reads false.
			_settingsRepository.SetValue(property, false);
			// For example, type=X yields "AssistantAddDeviceHelpPage?type=X&hideNextButton=true",
			// which asks the help page to hide its own next button.
			NavigateAsync($"AssistantAddDeviceHelpPage?type={_deviceType}&hideNextButton=true");
		}

		private void OnNavigatingTo(INavigationParameters navigationParameters) {
			// If the "type" parameter is absent, the stored type and the help link visibility both
			// keep their earlier values.
			if(navigationParameters.TryGetValue("type", out string deviceType)) {
				_deviceType = deviceType;
				UpdateHelpLinkVisibility(deviceType);
			}
		} 

		private void UpdateHelpLinkVisibility(string type) {
			string property = SettingsPropertyMapper.GetDisableHelpPropertyForType(type);
			// The link shows exactly when the stored boolean for this type's key is true.
			ShowHelpLink = _settingsRepository.GetValue<bool>(property);
		}
	}
}
