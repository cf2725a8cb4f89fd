/*
 * Backs the assistant step shown when no backups exist. It exposes localized titles and captions
 * for the assistant frame, plus two commands. Previous goes back. Next asks the page provider for
 * the setup-devices page name and navigates there.
 */
namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantRestore
{
    using System;

    using Dorrivan.DeviceAppEvo.MVVM;

    using Dorrivan.Libs.App.Globalization.Contracts;
    using Dorrivan.Libs.App.UserInterface.Contracts;

    using Prism.Navigation;

    using Xamarin.Forms;

    internal class AssistantNoRestoreAvailablePageViewModel : ViewModelBase, IAssistantViewModel
    {
        private readonly IAssistantPageProvider _assistantPageProvider;

        public AssistantNoRestoreAvailablePageViewModel(INavigationService navigationService, IStringLocalizer stringLocalizer, IAssistantPageProvider assistantPageProvider) 
            : base(navigationService, stringLocalizer)
        {
            _assistantPageProvider = assistantPageProvider;
        }

        public string Description => this["NoBackupsAvailable"];
        public bool IsNextVisible => true;
        public bool IsPreviousVisible => true;
        public string MainTitle => this["Assistant_Title"];
        public string NextCaption => this["Assistant_Next"];
        public Command NextCommand { get; private set; }
        public string PreviousCaption => this["Assistant_Previous"];
        public Command PreviousCommand { get; set; }
        public string Title => this["Assistant_Restore_Title"];
        
        protected override void InitializeCommands()
        {
            // The commands are built here, not in the constructor, so NextCommand and
            // PreviousCommand stay null until this override has run.
            NextCommand = new Command(OnNext);
            PreviousCommand = new Command(OnPrevious);
        }

        private void OnPrevious()
        {
            GoBackAsync();
        }
        
        /// <summary>
        /// The target page is not fixed. It is fetched from the provider each time Next is pressed,
        /// and navigation waits for that lookup to finish.
        /// </summary>
        private async void OnNext()
        {
            var setupDevicesPageName = await _assistantPageProvider.GetSetupDevicesPage();
            await NavigateAsync(setupDevicesPageName);
        }
    }
}
