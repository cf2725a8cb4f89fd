/*
 * View model for a page that shows one issue's error code, device, cause, image and solutions, and
 * lets the user contact service or share the issue. Navigation parameters supply the issue and a
 * serial number; setting the issue re-raises change notifications for every property derived from
 * it. The contact command only raises ContactService, while the IContactServiceViewmodel members
 * show alerts, set the button caption or open the helper's action sheet, and the phone number or
 * e-mail address chosen there is re-raised through this class's own events.
 */
using System;
using Acr.UserDialogs;
using Dorrivan.DeviceAppEvo.Contact.Contracts;
using Dorrivan.DeviceAppEvo.Export.Contracts;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.DeviceAppEvo.Views.Support.Contacts;
using Dorrivan.DeviceAppEvo.Views.Troubleshooting;
using Dorrivan.Libs.App.Core;
using Dorrivan.Libs.App.Globalization.Contracts;
using Prism.Navigation;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.IssueSolution
{
	public sealed class IssueSolutionPageViewModel : ViewModelBase, IContactServiceViewmodel
	{
		private readonly IShareIssueService _shareIssueService;
		private readonly ServiceContactActionSheetHelper _actionSheetHelper;
		private IssueViewModel _issueViewModel;
		private string _serialNumber;
		private string _captionContactService;

		public IssueSolutionPageViewModel(
			INavigationService navigationService,
			IStringLocalizer stringLocalizer,
			IUserDialogs userDialogs,
			IShareIssueService shareIssueService,
			ServiceContactActionSheetHelper actionSheetHelper) : base(navigationService, stringLocalizer, userDialogs)
		{
			_shareIssueService = shareIssueService;
			_actionSheetHelper = actionSheetHelper;

			// Start is raised on each navigation to this page, before the new parameters are read.
			NavigatingTo += OnNavigatingTo;
			// Forwarding the helper's events lets subscribers of this view model handle
			// action-sheet choices without referencing the helper.
			_actionSheetHelper.CallPhoneNumber += InvokeCallPhoneNumber;
			_actionSheetHelper.ComposeEMail += InvokeComposeEMail;
		}

		public event Action ContactService;
		public event Action<string> CallPhoneNumber;
		public event Action<string> ComposeEMail;
		public event Action Start;

		public Command CallContactCommand { get; private set; }
		public Command ShareCommand { get; set; }
		/// <summary>
		/// Derived text properties fall back to an empty string when no issue is set; Image alone
		/// stays null.
		/// </summary>
		public string Cause => IssueViewModel?.GeneralCause ?? string.Empty;
		public string DeviceType => IssueViewModel?.DeviceLongName ?? string.Empty;
		public string ErrorCode => IssueViewModel?.ErrorCode ?? string.Empty;
		public string Image => IssueViewModel?.Image;

		public string CaptionContactService
		{
			get => _captionContactService;
			set => SetProperty(ref _captionContactService, value);
		}

		public IssueViewModel IssueViewModel
		{
			get => _issueViewModel;
			set
			{
				// The derived properties have no setters or fields, so each one must be re-raised
				// here; a new derived property left off this list will not refresh in the view.
				SetProperty(ref _issueViewModel, value);

				RaisePropertyChanged(nameof(ErrorCode));
				RaisePropertyChanged(nameof(DeviceType));
				RaisePropertyChanged(nameof(Cause));
				RaisePropertyChanged(nameof(Solution));
				RaisePropertyChanged(nameof(SpecificSolutions));
				RaisePropertyChanged(nameof(Image));
				RaisePropertyChanged(nameof(ShowCallService));
			}
		}

		public bool ShowCallService => IssueViewModel?.ShowCallService ?? false;

		public string Solution => IssueViewModel?.GeneralSolution ?? string.Empty;
		/// <summary>
		/// An empty array rather than null lets bound lists render nothing when no issue is set.
		/// </summary>
		public SolutionViewModel[] SpecificSolutions => IssueViewModel?.SolutionViewModels ?? new SolutionViewModel[0];

		public void OnHasNoPhoneNumbers()
		{
			UserDialogs.Alert(this["ContactPage_ContactHasNoNumbersOrEMailAddresses"]);
		}

		public void OnNoContactIsSetUp()
		{
			UserDialogs.Alert(this["ContactPage_ContactIsNotSet"]);
		}

		public void PromptContactChannel(ContactChannel[] contactChannels)
		{
			_actionSheetHelper.ShowActionSheet(contactChannels);
		}

		private void InvokeCallPhoneNumber(string phoneNumber)
		{
			CallPhoneNumber?.Invoke(phoneNumber);
		}

		public void OnInitializeWithContact(Dorrivan.Libs.App.Core.Contact contact)
		{
			ContactViewModel model = new ContactViewModel(contact);
			// The localized "ContactServiceWithName" text is used as a format string whose first
			// placeholder receives the contact's display name.
			CaptionContactService = string.Format(this["ContactServiceWithName"], model.DisplayName);
		}

		public void OnInitializeWithoutContact()
		{
			CaptionContactService = this["ContactService"];
		}

		protected override void InitializeCommands()
		{
			// Both commands are created here rather than in the constructor, so they are null
			// until this override runs.
			CallContactCommand = new Command(OnCallContact);
			ShareCommand = new Command(OnShare);
		}

		private void OnCallContact()
		{
			ContactService?.Invoke();
		}

		private void OnNavigatingTo(INavigationParameters parameters)
		{
			// Handlers of Start still see the previous IssueViewModel, because the parameters are
			// applied afterwards.
			InvokeStart();

			if (parameters.TryGetValue<IssueViewModel>("IssueViewModel", out var issueViewModel))
			{
				IssueViewModel = issueViewModel;
			}

			// If the parameter is absent, the serial number from an earlier navigation is kept.
			if (parameters.TryGetValue("SerialNumber", out string serialNumber))
			{
				_serialNumber = serialNumber; 
			}
		}

		private void OnShare()
		{
			// DeviceType and ErrorCode are empty strings here when no issue was received.
			Export.Contracts.ShareIssue issue = new Export.Contracts.ShareIssue
			{
				DeviceType = DeviceType,
				ErrorCode = ErrorCode,
				SerialNumber = _serialNumber
			};

			var parameters = new NavigationParameters {{"ShareIssue", issue}};
			NavigateAsync("ShareIssueFormPage", parameters);
		}

		private void InvokeComposeEMail(string eMailAddress)
		{
			ComposeEMail?.Invoke(eMailAddress);
		}

		private void InvokeStart()
		{
			Start?.Invoke();
		}
	}
}
