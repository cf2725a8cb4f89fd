/*
 * Backs an assistant step where the user picks a service contact from a grouped list that can be
 * filtered and sorted. The view model neither loads nor sorts contacts itself. Arriving on the
 * page and the refresh command raise Start, and changes to filter text, sort column and sort order
 * raise their own events. A listener answers by passing grouped contacts back through
 * OnLoadedContacts. Choosing a contact fills it through the contacts service and opens the
 * confirmation page with it, while Next leaves the assistant through the helper.
 */
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using Dorrivan.DeviceAppEvo.SystemServices.Contracts;
using Dorrivan.DeviceAppEvo.Views.Settings.ListContacts;
using Dorrivan.DeviceAppEvo.Views.Support.Contacts;
using Dorrivan.Libs.App.Contacts.Contracts;
using Dorrivan.Libs.App.Core;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.UserInterface.Contracts;
using Prism.Navigation;

namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantSelectServiceContact;

internal class AssistantSelectServiceContactPageViewModel : Dorrivan.DeviceAppEvo.MVVM.ViewModelBase, IAssistantViewModel, IListContactsViewModel
{
        public AssistantSelectServiceContactPageViewModel(INavigationService navigationService, IStringLocalizer stringLocalizer, IUserDialogs userDialogs, IContactsService contactsService,
            IAssistantHelper assistantHelper) :
            base(navigationService, stringLocalizer, userDialogs)
        {
            _contactsService = contactsService;
            _assistantHelper = assistantHelper;

            // Every navigation onto this page raises Start, so listeners reload the contact list
            // each time the step is entered.
            NavigatingTo += OnNavigatingTo;

            // Sort column.
            AvailableSortColumns = new[]
            {
                new ListContactsPageViewModel.LocalizedEnum<ContactSortColumn>(ContactSortColumn.FamilyName, stringLocalizer.GetString("FamilyName")),
                new ListContactsPageViewModel.LocalizedEnum<ContactSortColumn>(ContactSortColumn.GivenName, stringLocalizer.GetString("GivenName"))
            };

            // Sort order.
            AvailableSortOrders = new[]
            {
                new ListContactsPageViewModel.LocalizedEnum<ContactSortOrder>(ContactSortOrder.Ascending, stringLocalizer.GetString("SortDirectionAscending")),
                new ListContactsPageViewModel.LocalizedEnum<ContactSortOrder>(ContactSortOrder.Descending, stringLocalizer.GetString("SortDirectionDescending"))
            };
            // The initial selections are written to the backing fields, not through the
            // properties, so no sort or order event fires during construction.
            _selectedSortColumn = new ListContactsPageViewModel.LocalizedEnum<ContactSortColumn>(ContactSortColumn.FamilyName, stringLocalizer.GetString("FamilyName"));
            _selectedSortOrder = new ListContactsPageViewModel.LocalizedEnum<ContactSortOrder>(ContactSortOrder.Ascending, stringLocalizer.GetString("SortDirectionAscending"));
        }

        public ListContactsPageViewModel.LocalizedEnum<ContactSortColumn>[] AvailableSortColumns { get; }
        
        public ListContactsPageViewModel.LocalizedEnum<ContactSortOrder>[] AvailableSortOrders { get; }
        
        public System.Collections.Generic.IEnumerable<Group<ContactViewModel>> Contacts
        {
            get => _contacts;
            private set
            {
                SetProperty(ref _contacts, value);
                // HasEffectiveContacts is computed from Contacts and has no setter of its own, so
                // its change must be announced here.
                RaisePropertyChanged(nameof(HasEffectiveContacts));

                // HasAnyContacts latches to true on the first non-empty result and is never reset
                // here. After a filter that matches nothing, HasEffectiveContacts is false while
                // HasAnyContacts stays true, which separates "no match" from "no contacts at all".
                if (!HasAnyContacts && value.Any()) HasAnyContacts = true;
            }
        }
        
        public string Description => this["AssistantSelectServiceContactPage_Description"];
        
        public string FilterText
        {
            get => _filterText;
            // The change callback forwards the new text to FilterContacts listeners, which are
            // expected to answer through OnLoadedContacts.
            set => SetProperty(ref _filterText, value, () => InvokeFilterContacts(value));
        }
        
        public bool HasAnyContacts
        {
            get => _hasAnyContacts;
            set => SetProperty(ref _hasAnyContacts, value);
        }
        
        public bool HasEffectiveContacts => Contacts != null && Contacts.Any();

        /// <summary>
        /// The step always offers Next, captioned as Skip, and hides Previous with an empty
        /// caption.
        /// </summary>
        public bool IsNextVisible => true;
        
        public bool IsPreviousVisible => false;
        
        public string MainTitle => this["Assistant_Title"];
        
        public string NextCaption => this["Assistant_Skip"];
        
        public Xamarin.Forms.Command NextCommand { get; private set; }
        
        public string PreviousCaption => string.Empty;
        
        public Xamarin.Forms.Command PreviousCommand { get; private set; }
        
        public Xamarin.Forms.Command RefreshContactsCommand { get; private set; }
        
        public ContactViewModel SelectedContact
        {
            get => _selectedContact;
            set
            {
                SetProperty(ref _selectedContact, value);
                
                // Setting the selection to null only clears it and does not navigate.
                if (value != null)
                {
                    // First fill the contact object.
                    var contact = _contactsService.FillContact(value.Contact);

                    var navigationParameters = new NavigationParameters
                    {
                        { "contact", contact }
                    };
                    // The navigation task is not awaited, so the setter returns before navigation
                    // completes.
                    NavigateAsync("AssistantConfirmServiceContactPage", navigationParameters);
                }
            }
        }
        
        public ListContactsPageViewModel.LocalizedEnum<ContactSortColumn> SelectedSortColumn
        {
            get => _selectedSortColumn;
            // Only the enum inside the localized wrapper is passed on, so listeners never see
            // display text.
            set => SetProperty(ref _selectedSortColumn, value, () => InvokeSortContacts(value.Value));
        }
        
        public ListContactsPageViewModel.LocalizedEnum<ContactSortOrder> SelectedSortOrder
        {
            get => _selectedSortOrder;
            set => SetProperty(ref _selectedSortOrder, value, () => InvokeChangeSortOrder(value.Value));
        }
        
        public string Title => this["AssistantSelectServiceContactPage_Title"];

        public event System.Action<ContactSortOrder> ChangeSortOrder;

        public event System.Action<string> FilterContacts;

        public event System.Action<ContactSortColumn> SortContacts;

        public event System.Action Start;
        
        public void OnLoadedContacts(IEnumerable<Group<Libs.App.Core.Contact>> contactGroups)
        {
            // Each group of contacts becomes a group of ContactViewModel under the same header.
            // For example, groups "A" with 3 contacts and "B" with 1 become two groups of 3 and 1
            // view models. Select is lazy, so the wrapping runs again each time Contacts is
            // enumerated, including the Any() checks in the setter.
            Contacts = contactGroups.Select(g => new Group<ContactViewModel>(g.Select(c => new ContactViewModel(c)), g.GroupHeader));
        }
        
        protected override void InitializeCommands()
        {
            // Previous does nothing, which matches IsPreviousVisible being false.
            PreviousCommand = new Xamarin.Forms.Command(() => { });
            NextCommand = new Xamarin.Forms.Command(OnNext);
            
            RefreshContactsCommand = new Xamarin.Forms.Command(OnRefreshContacts);
        }
        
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
        /// The helper is used only to leave the assistant when Next (Skip) is pressed.
        /// </summary>
        private readonly IAssistantHelper _assistantHelper;
        private readonly IContactsService _contactsService;
        private IEnumerable<Group<ContactViewModel>> _contacts;
        private string _filterText;
        private bool _hasAnyContacts;
        private ContactViewModel _selectedContact;
        private ListContactsPageViewModel.LocalizedEnum<ContactSortColumn> _selectedSortColumn;
        private ListContactsPageViewModel.LocalizedEnum<ContactSortOrder> _selectedSortOrder;

        /// <summary>
        /// The navigation parameters are ignored. Entering the page only triggers a reload.
        /// </summary>
        private void OnNavigatingTo(INavigationParameters parameters)
        {
            InvokeStart();
        }

        private void OnNext()
        {
            _assistantHelper.LeaveAssistant();
        }

        /// <summary>
        /// Refresh takes the same path as entering the page, so listeners handle both through the
        /// single Start event.
        /// </summary>
        private void OnRefreshContacts()
        {
            InvokeStart();
        }
}
