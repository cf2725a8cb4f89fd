/*
 * Drives a contact list page. On each navigation to the page, a loading mask covers a permission
 * check, and the checker is given InvokeStart, which raises the Start event; loaded groups come
 * back through OnLoadedContacts and are wrapped as ContactViewModel groups. Filter text, sort
 * column and sort order are not applied here but forwarded as events. Selecting a contact fills it
 * through the contacts service and navigates to SetServiceContactPage with it.
 */
using Dorrivan.Libs.App.Core;
using Dorrivan.Libs.App.Contacts.Contracts;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.DeviceAppEvo.SystemServices.Contracts;
using Dorrivan.DeviceAppEvo.Views.Support.Contacts;
using Acr.UserDialogs;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Unity;
using Xamarin.Forms;
using Dorrivan.Libs.App.Logging.Contracts;

namespace Dorrivan.DeviceAppEvo.Views.Settings.ListContacts
{
    internal class ListContactsPageViewModel : ViewModelBase, IListContactsViewModel
    {
        /// <summary>
        /// Pairs an enum value with its localized label; ToString returns the label, so a picker
        /// bound to the arrays shows text rather than the enum name.
        /// </summary>
        public struct LocalizedEnum<T>
        {
            public LocalizedEnum(T value, string text)
            {
                Text = text;
                Value = value;
            }

            public string Text { get; }
            public T Value { get; }

            public override string ToString()
            {
                return Text;
            }
        }

        private readonly IPermissionChecker _contactsPermissionChecker;
        private readonly IContactsService _contactsService;

        private IEnumerable<Group<ContactViewModel>> _contacts;
        private string _filterText;
        private bool _hasAnyContacts;
        private ContactViewModel _selectedContact;
        private LocalizedEnum<ContactSortColumn> _selectedSortColumn;
        private LocalizedEnum<ContactSortOrder> _selectedSortOrder;

        public ListContactsPageViewModel(INavigationService navigationService,
                                         IStringLocalizer stringLocalizer,
                                         IContactsService contactsService,
                                         [Unity.Dependency("ContactsPermissionChecker")] IPermissionChecker contactsPermissionChecker,
                                         IUserDialogs userDialogs)
            : base(navigationService, stringLocalizer, userDialogs)
        {
            _contactsService = contactsService;
            _contactsPermissionChecker = contactsPermissionChecker;

            // Because this runs on every navigation to the page, not just the first, the
            // permission check and contact load repeat each time.
            NavigatingTo += OnNavigatingTo;

            AvailableSortColumns = new[]
            {
                new LocalizedEnum<ContactSortColumn>(ContactSortColumn.FamilyName, stringLocalizer.GetString("FamilyName")),
                new LocalizedEnum<ContactSortColumn>(ContactSortColumn.GivenName, stringLocalizer.GetString("GivenName")),
            };

            AvailableSortOrders = new[]
            {
                new LocalizedEnum<ContactSortOrder>(ContactSortOrder.Ascending, stringLocalizer.GetString("SortDirectionAscending")),
                new LocalizedEnum<ContactSortOrder>(ContactSortOrder.Descending, stringLocalizer.GetString("SortDirectionDescending")),
            };

            // These defaults carry the same value and text as the first array entries, and as
            // structs without their own equality they compare equal field by field, so choosing
            // FamilyName or Ascending first raises no sort event.
            _selectedSortColumn = new LocalizedEnum<ContactSortColumn>(ContactSortColumn.FamilyName, stringLocalizer.GetString("FamilyName"));
            _selectedSortOrder = new LocalizedEnum<ContactSortOrder>(ContactSortOrder.Ascending, stringLocalizer.GetString("SortDirectionAscending"));
        }


        public event Action<string> FilterContacts;
        public event Action<ContactSortOrder> ChangeSortOrder;
        public event Action<ContactSortColumn> SortContacts;
        public event Action Start;

        public LocalizedEnum<ContactSortColumn>[] AvailableSortColumns { get; }
        public LocalizedEnum<ContactSortOrder>[] AvailableSortOrders { get; }

        public IEnumerable<Group<ContactViewModel>> Contacts
        {
            get => _contacts;
            set
            {
                // The reference check skips the extra notification and the HasAnyContacts update
                // when the same sequence is assigned again.
                if (_contacts == value)
                    return;
                SetProperty(ref _contacts, value);
                // HasEffectiveContacts is computed from Contacts, so it needs its own notification
                // whenever the list is replaced.
                RaisePropertyChanged(nameof(HasEffectiveContacts));

                // HasAnyContacts only ever flips to true here: once a load returned contacts it
                // stays true even if a later list is empty. A null value throws here, since Any is
                // called on it.
                if (!HasAnyContacts && value.Any())
                    HasAnyContacts = true;
            }
        }

        public string FilterText
        {
            get => _filterText;
            set
            {
                // The callback runs only when the text actually changed, so setting the same
                // filter again does not raise FilterContacts.
                SetProperty(ref _filterText, value, () =>
                {
                    InvokeFilterContacts(value);
                });
            }
        }

        public bool HasAnyContacts
        {
            get => _hasAnyContacts;
            set => SetProperty(ref _hasAnyContacts, value);
        }

        /// <summary>
        /// False both for null and for an empty sequence; unlike HasAnyContacts, this follows
        /// whatever list is current.
        /// </summary>
        public bool HasEffectiveContacts => Contacts?.Any() == true;

        public Command RefreshContactsCommand { get; private set; }

        public ContactViewModel SelectedContact
        {
            get => _selectedContact;
            // No equality check or change notification here: every assignment, even of the same
            // contact, starts navigation, and OnItemSelected ignores null.
            set
            {
                _selectedContact = value;
                OnItemSelected();
            }
        }

        public Command SelectContactCommand { get; private set; }

        public LocalizedEnum<ContactSortColumn> SelectedSortColumn
        {
            get => _selectedSortColumn;
            set
            {
                // Subscribers receive only the bare enum in value.Value; the event fires only when
                // the value and text pair differs from the current one.
                SetProperty(ref _selectedSortColumn, value, () => InvokeSortContacts(value.Value));
            }
        }

        public LocalizedEnum<ContactSortOrder> SelectedSortOrder
        {
            get => _selectedSortOrder;
            set
            {
                SetProperty(ref _selectedSortOrder, value, () => InvokeChangeSortOrder(value.Value));
            }
        }

        public void OnLoadedContacts(IEnumerable<Group<Libs.App.Core.Contact>> contactGroups)
        {
            // Select is lazy, so the ContactViewModel objects are created anew each time Contacts
            // is enumerated, including by the Any calls in its setter and in HasEffectiveContacts.
            Contacts = contactGroups.Select(g => new Group<ContactViewModel>(g.Select(ToContactViewModel), g.GroupHeader));
        }

        protected override void InitializeCommands()
        {
            SelectContactCommand = new Command<ContactViewModel>(OnSelectContact);
            RefreshContactsCommand = new Command(RefreshContacts);
        }

        /// <summary>
        /// Each of these raise methods is virtual and does nothing when no handler is attached.
        /// </summary>
        protected virtual void InvokeFilterContacts(string filterText)
        {
            FilterContacts?.Invoke(filterText);
        }

        protected virtual void InvokeChangeSortOrder(ContactSortOrder sortOrder)
        {
            ChangeSortOrder?.Invoke(sortOrder);
        }

        protected virtual void InvokeSortContacts(ContactSortColumn sortColumn)
        {
            SortContacts?.Invoke(sortColumn);
        }

        protected virtual void InvokeStart()
        {
            Start?.Invoke();
        }


        /// <summary>
        /// As async void, this lets the SelectedContact setter return before navigation finishes,
        /// and the setter's caller never observes exceptions from FillContact or the navigation.
        /// </summary>
        private async void OnItemSelected()
        {
            if (SelectedContact != null)
            {
                await NavigateAsync("SetServiceContactPage",
                    new NavigationParameters { { "Contact", _contactsService.FillContact(SelectedContact.Contact) } });
            }
        }

        private void OnNavigatingTo(INavigationParameters parameters)
        {
            RefreshContacts();
        }

        private void OnSelectContact(ContactViewModel contactViewModel)
        {
            SelectedContact = contactViewModel;
        }


        /// <summary>
        /// The loading mask stays until the permission flow, and with it the loading of the
        /// contacts, has finished.
        /// </summary>
        private async void RefreshContacts()
        {
            // A null title shows the black mask without text; HideLoading is reached only if
            // UpdateContactsAsync completes without throwing.
            UserDialogs.ShowLoading(null, MaskType.Black);
            await UpdateContactsAsync();
            UserDialogs.HideLoading();
        }


        private ContactViewModel ToContactViewModel(Libs.App.Core.Contact contact)
        {
            return new ContactViewModel(contact);
        }


        private async Task UpdateContactsAsync()
        {
            // The callbacks are, in argument order, InvokeStart, an alert with the
            // DeniedContactsPermission text, an alert with the
            // RequestPermissionsFromSettings_Contacts text, and a two-second UnknownError toast
            // that ignores the exception; both alerts navigate back when dismissed, and the
            // checker decides which runs.
            await _contactsPermissionChecker.CheckAndRequestPermissionAsync(InvokeStart,
                 () => UserDialogs.Alert(new AlertConfig { Message = this["DeniedContactsPermission"], OnAction = () => this.GoBackAsync() }),
                 () => UserDialogs.Alert(new AlertConfig { Message = this["RequestPermissionsFromSettings_Contacts"], OnAction = () => this.GoBackAsync() }),
                 e =>
                 {
                     UserDialogs.Toast(this["UnknownError"], TimeSpan.FromSeconds(2));
                 });
        }
    }
}
