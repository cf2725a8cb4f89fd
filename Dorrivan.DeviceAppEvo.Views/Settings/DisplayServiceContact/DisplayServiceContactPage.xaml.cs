/*
 * Shows one service contact and lets the user edit or reset it. The page only loads its XAML,
 * while the view model builds a ContactViewModel from the "Contact" navigation parameter each time
 * the page is navigated to. EditCommand navigates to the contact list. ResetCommand asks for
 * confirmation and, on yes, raises ResetServiceContact, leaving the reset itself to whoever
 * subscribes. OnServiceContactWasReset then navigates back.
 */
using System;
using System.Reactive.Subjects;

using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.DeviceAppEvo.Views.MarkupExtensions;
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Dorrivan.DeviceAppEvo.Views.Support.Contacts;

using Unity;
using Prism.Navigation;
using Prism.Ioc;
using Prism.Mvvm;

using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.Contacts.Contracts;
using Dorrivan.Libs.App.Core;

namespace Dorrivan.DeviceAppEvo.Views.Settings.DisplayServiceContact
{
    [ XamlCompilation(XamlCompilationOptions.Compile) ]
    public partial class DisplayServiceContactPage : ContentPageBase
    {
        public DisplayServiceContactPage(ISafeAreaInsetsService safeAreaInsetsService) : base(safeAreaInsetsService)
        {
            InitializeComponent();
        }
    }

    class DisplayServiceContactPageViewModel : ViewModelBase, IResetServiceContactViewModel
    {
        #region Events

        /// <summary>
        /// Raised only after the user confirms. If no handler is attached, confirming does nothing.
        /// </summary>
        public event Action ResetServiceContact;

        #endregion

        #region Properties

        public ContactViewModel ContactViewModel
        {
            get => _contactViewModel;
            set => SetProperty(ref _contactViewModel, value, nameof(ContactViewModel));
        }

        public Command EditCommand { get; private set; }

        public Command ResetCommand { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Because this is async void, an exception from GoBackAsync cannot be awaited or caught by
        /// the caller.
        /// </summary>
        public async void OnServiceContactWasReset()
        {
            await GoBackAsync();
        }

        #endregion

        #region Constructors

        public DisplayServiceContactPageViewModel(
            INavigationService navigationService,
            IStringLocalizer stringLocalizer,
            IUserDialogs userDialogs) : base(navigationService, stringLocalizer, userDialogs)
        {
            // Subscribed once here so the contact is rebuilt from the parameters on every
            // navigation to this page.
            NavigatingTo += OnNavigatingTo;
        }

        #endregion

        #region Helpers

        protected override void InitializeCommands()
        {
            // Both commands stay null until this override runs.
            EditCommand = new Command(OnEdit);
            ResetCommand = new Command(OnReset);
        }

        void OnEdit()
        {
            // The navigation task is not awaited, so a failed navigation goes unobserved here.
            NavigateAsync("ListContactsPage");
        }

        void OnNavigatingTo(INavigationParameters navigationParameters)
        {
            // The caller must pass the contact under the key "Contact".
            var contact = navigationParameters.GetValue<Libs.App.Core.Contact>("Contact");
            ContactViewModel = new ContactViewModel(contact);
        }

        void OnReset()
        {
            UserDialogs.Confirm(new ConfirmConfig
            {
                Message = this["DisplayServiceContact_ConfirmDelete"],
                OnAction = confirmed =>
                {
                    // Cancelling the dialog leaves the contact unchanged.
                    if (confirmed) ResetServiceContact?.Invoke();
                }
            });
        }

        ContactViewModel _contactViewModel;

        #endregion
    }
}
