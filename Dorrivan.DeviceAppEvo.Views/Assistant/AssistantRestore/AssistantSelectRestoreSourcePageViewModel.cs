/*
 * Drives the assistant step where the user picks a backup to restore from: local storage, iCloud
 * or Google Drive, or skips ahead to device setup. Each choice asks the page provider for its page
 * and navigates there with a "RestoreSource" parameter naming the source. On each navigation to
 * this page it raises events asking handlers to check sign-in status and iCloud availability; the
 * answers come back through OnAuthenticationChanged and OnUpdateiCloudAvailability. A Google Drive
 * choice made while signed out waits for a successful sign-in before navigating.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.Libs.App.Backup.Contracts;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.UserInterface.Contracts;
using Prism.Navigation;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantRestore
{
	public class AssistantSelectRestoreSourcePageViewModel : 
		ViewModelBase, 
		IAssistantViewModel, 
		IAuthenticationViewModel, 
		IiCloudBackupViewModel
	{
		private readonly IAssistantPageProvider _assistantPageProvider;

		/// <summary>
		/// Last sign-in state reported through OnAuthenticationChanged; false until the first
		/// report arrives.
		/// </summary>
		private bool _isAuthenticated;
		/// <summary>
		/// Set when Google Drive was chosen while signed out, so that the next report of a
		/// successful sign-in completes that navigation once.
		/// </summary>
		private bool _requestedAuthentication;
		private bool _isiCloudAvailable;

		public AssistantSelectRestoreSourcePageViewModel(
			INavigationService navigationService,
			IStringLocalizer stringLocalizer,
			IUserDialogs userDialogs,
			IAssistantPageProvider assistantPageProvider)
			: base(navigationService, stringLocalizer, userDialogs)
		{
			_assistantPageProvider = assistantPageProvider;

			// Both status checks rerun on every navigation to this page, so returning to the step
			// refreshes them.
			NavigatingTo += OnNavigatingTo;
		}

		public event Action Authenticate;
		public event Action CheckAuthenticationStatus;
		public event Action LogOut;
		public event Action CheckiCloudAvailability;
		public event Action iCloudBackup;

		public string Description
		{
			get { return this["Assistant_SelectRestoreSource_Description"]; }
		}

		public Command GoogleDriveRestoreCommand { get; private set; }

		public Command iCloudRestoreCommand { get; private set; }

		public bool IsNextVisible
		{
			get { return true; }
		}

		public bool IsPreviousVisible
		{
			get { return false; }
		}

		public Command LocalRestoreCommand { get; private set; }

		public string MainTitle
		{
			get { return this["Assistant_Title"]; }
		}

		public string NextCaption
		{
			get { return this["Assistant_Skip"]; }
		}

		public Command NextCommand { get; private set; }

		public string PreviousCaption
		{
			get { return null; }
		}

		public Command PreviousCommand
		{
			get { return null; }
		}

		public string Title
		{
			get { return this["Assistant_Restore_Title"]; }
		}

		public bool IsiCloudAvailable
		{
			get { return _isiCloudAvailable; }
			private set { SetProperty(ref _isiCloudAvailable, value); }
		}

		/// <summary>
		/// The flag is cleared before the await, so a second true report arriving during navigation
		/// does not navigate again. A false report leaves the flag set, so a later successful
		/// sign-in still navigates.
		/// </summary>
		public async void OnAuthenticationChanged(bool isAuthenticated)
		{
			_isAuthenticated = isAuthenticated;

			if (_isAuthenticated && _requestedAuthentication)
			{
				_requestedAuthentication = false;
				await NavigateToGoogleDriveRestore();
			}
		}

		public void OnBackupError(BackupError error)
		{
		}

		public void OnUpdateiCloudAvailability(bool isAvailable)
		{
			IsiCloudAvailable = isAvailable;
		}

		public void OnCreateBackupFinished()
		{
		}

		protected override void InitializeCommands()
		{
			NextCommand = new Command(OnNext);
			LocalRestoreCommand = new Command(OnLocalRestore);
			iCloudRestoreCommand = new Command(OniCloudRestore);
			GoogleDriveRestoreCommand = new Command(OnGoogleDriveRestore);
		}

		protected virtual void InvokeAuthenticate()
		{
			Authenticate?.Invoke();
		}

		protected virtual void InvokeCheckAuthenticationStatus()
		{
			CheckAuthenticationStatus?.Invoke();
		}

		private async Task NavigateToGoogleDriveRestore()
		{
			var page = await _assistantPageProvider.GetGoogleDriveRestorePage();
			// The parameter tells the restore page which source it serves.
			await NavigationService.NavigateAsync(page, new NavigationParameters { { "RestoreSource", Settings.RestoreBackup.RestoreSource.GoogleDrive } });
		}

		private bool ExceptionIndicatesNoConnection(Exception e)
		{
			return e is WebException || e is HttpRequestException || e.GetType().Name == "UnknownHostException";
		}

		/// <summary>
		/// When signed out, this only raises Authenticate. Navigation then happens in
		/// OnAuthenticationChanged after the handler reports success.
		/// </summary>
		private async void OnGoogleDriveRestore()
		{
			if (_isAuthenticated)
			{
				await NavigateToGoogleDriveRestore();
			}
			else
			{
				_requestedAuthentication = true;
				InvokeAuthenticate();
			}
		}

		private async void OniCloudRestore()
		{
			var page = await _assistantPageProvider.GetiCloudRestorePage();

			await NavigateAsync(page, new NavigationParameters { { "RestoreSource", Settings.RestoreBackup.RestoreSource.iCloud } });
		}

		private async void OnLocalRestore()
		{
			var page = await _assistantPageProvider.GetLocalRestorePage();

			await NavigateAsync(page, new NavigationParameters { { "RestoreSource", Settings.RestoreBackup.RestoreSource.Local } });
		}

		private void OnNavigatingTo(INavigationParameters navigationParameters)
		{
			// Sign-in status is requested first, then iCloud availability.
			InvokeCheckAuthenticationStatus();
			InvokeCheckiCloudAvailability();
		}

		/// <summary>
		/// Bound to the "Skip" caption; goes to device setup without passing a restore source.
		/// </summary>
		private async void OnNext()
		{
			var page = await _assistantPageProvider.GetSetupDevicesPage();

			await NavigateAsync(page);
		}

		private void InvokeCheckiCloudAvailability()
		{
			CheckiCloudAvailability?.Invoke();
		}
	}
}
