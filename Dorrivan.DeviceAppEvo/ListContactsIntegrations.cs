/*
 * Connects a contacts list view model to the contacts service. Each view model event (start,
 * filter text, sort column, sort order) updates the shared filter settings store and fetches every
 * basic contact again. A grouper built from the current filter, column and order then turns the
 * contacts into groups, which go back through the view model's OnLoadedContacts. The settings
 * store holds the state between events, so a sort change keeps the last filter and a filter change
 * keeps the last sort. Filtering alone runs deferred through the throttled execution and hands its
 * result to the dispatcher; the other paths answer synchronously on the caller's thread.
 */
using System;
using System.Collections.Generic;
using Dorrivan.DeviceAppEvo.SystemServices.Contracts;
using Dorrivan.DeviceAppEvo.Views;
using Dorrivan.Libs.App.Contacts.Contracts;
using Dorrivan.Libs.App.Core;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Dorrivan.Libs.App.Threading.Contracts;
using Unity;

namespace Dorrivan.DeviceAppEvo
{
    internal partial class
        ListContactsIntegrations : Integration<IListContactsViewModel>
    {
        /// <summary>
        /// Holds filter text, sort column and sort order across events; each handler writes the one
        /// value its event changes and reads the others back from here.
        /// </summary>
        private readonly IContactFilterSettingsStore _contactFilterSettingsStore;
        private readonly IContactsService _contactsService;
        private readonly IOrderedContactGrouperFactory _orderedContactGrouperFactory;
        private readonly IDispatcher _dispatcher;
        /// <summary>
        /// This is the instance registered under the input throttling name, and only the filter
        /// path goes through it.
        /// </summary>
        private readonly IThrottledExecution _throttledExecution;

        public ListContactsIntegrations(IContactsService contactsService,
                                        IContactFilterSettingsStore contactFilterSettingsStore,
                                        IDispatcher dispatcher,
                                        IOrderedContactGrouperFactory orderedContactGrouperFactory,
                                        [Dependency("InputThrottledExecution")]
                                        IThrottledExecution throttledExecution)
        {
            _contactFilterSettingsStore = contactFilterSettingsStore;
            _contactsService = contactsService;
            _dispatcher = dispatcher;
            _orderedContactGrouperFactory = orderedContactGrouperFactory;
            _throttledExecution = throttledExecution;
        }

        protected override void SubscribeEvents(IListContactsViewModel viewModel)
        {
            viewModel.FilterContacts += OnFilterContacts;
            viewModel.Start += OnStart;
            viewModel.SortContacts += OnSortContacts;
            viewModel.ChangeSortOrder += OnChangeSortOrder;
        }

        protected override void UnsubscribeEvents(IListContactsViewModel viewModel)
        {
            viewModel.Start -= OnStart;
            viewModel.SortContacts -= OnSortContacts;
            viewModel.ChangeSortOrder -= OnChangeSortOrder;
            viewModel.FilterContacts -= OnFilterContacts;
        }

        private void OnStart()
        {
            Start(OnLoadedContacts);
        }

        private void OnFilterContacts(string filterText)
        {
            FilterContacts(filterText, OnLoadedContacts);
        }

        private void OnSortContacts(ContactSortColumn sortColumn)
        {
            SortContacts(sortColumn, OnLoadedContacts);
        }

        private void OnChangeSortOrder(ContactSortOrder sortOrder)
        {
            ChangeSortOrder(sortOrder, OnLoadedContacts);
        }

        /// <summary>
        /// Every path ends here; the null-conditional drops a result when ViewModel is null at the
        /// moment it arrives.
        /// </summary>
        private void OnLoadedContacts(IEnumerable<Group<Libs.App.Core.Contact>> contactGroups)
        {
            ViewModel?.OnLoadedContacts(contactGroups);
        }

        private void SortContacts(ContactSortColumn sortColumn,
                                  Action<IEnumerable<Group<Libs.App.Core.Contact>>> onLoadedContacts)
        {
            // Contacts are fetched again on each event rather than cached, so every regrouping
            // works on the service's current list.
            Libs.App.Core.Contact[] contacts = _contactsService.GetBasicContacts();
            // The new column is stored before anything else is read, so later filter or order
            // events keep using it.
            _contactFilterSettingsStore.SortColumn = sortColumn;

            ContactSortOrder sortOrder = _contactFilterSettingsStore.SortOrder;
            string filter = _contactFilterSettingsStore.Filter;

            onLoadedContacts(ProcessContacts(contacts, filter, sortColumn, sortOrder));
        }

        private void Start(Action<IEnumerable<Group<Libs.App.Core.Contact>>> onLoadedContacts)
        {
            Libs.App.Core.Contact[] contacts = _contactsService.GetBasicContacts();
            // Reset runs before the reads, so the values below are whatever the store holds right
            // after Reset, not those left by earlier events.
            _contactFilterSettingsStore.Reset();

            string filter = _contactFilterSettingsStore.Filter;
            ContactSortOrder sortOrder = _contactFilterSettingsStore.SortOrder;
            ContactSortColumn sortColumn = _contactFilterSettingsStore.SortColumn;

            onLoadedContacts(ProcessContacts(contacts, filter, sortColumn, sortOrder));
        }

        private void ChangeSortOrder(ContactSortOrder sortOrder,
                                     Action<IEnumerable<Group<Libs.App.Core.Contact>>>
                                         onLoadedContacts)
        {
            Libs.App.Core.Contact[] contacts = _contactsService.GetBasicContacts();
            // The new order is stored first, so a later column or filter event keeps it.
            _contactFilterSettingsStore.SortOrder = sortOrder;
            ContactSortColumn sortColumn = _contactFilterSettingsStore.SortColumn;

            string filter = _contactFilterSettingsStore.Filter;

            onLoadedContacts(ProcessContacts(contacts, filter, sortColumn, sortOrder));
        }

        private void FilterContacts(string filterText,
                                    Action<IEnumerable<Group<Libs.App.Core.Contact>>> onLoadedContacts)
        {
            // The text is stored at once, ahead of the throttled work, so a sort or order event
            // that arrives in the meantime already groups with it.
            _contactFilterSettingsStore.Filter = filterText;

            // Fetching and grouping happen only in the deferred call; the throttled execution
            // decides when, and whether, each such call runs.
            _throttledExecution.Throttle(() => FilterContactsDeferred(filterText, onLoadedContacts));
        }

        private void FilterContactsDeferred(string filterText,
                                            Action<IEnumerable<Group<Libs.App.Core.Contact>>> onLoadedContacts)
        {
            // The captured filterText is used, not the store, so each deferred run groups with the
            // text that scheduled it, while column and order are read fresh at run time.
            Libs.App.Core.Contact[] contacts = _contactsService.GetBasicContacts();
            ContactSortColumn sortColumn = _contactFilterSettingsStore.SortColumn;
            ContactSortOrder sortOrder = _contactFilterSettingsStore.SortOrder;

            IEnumerable<Group<Libs.App.Core.Contact>> contactGroups =
                ProcessContacts(contacts, filterText, sortColumn, sortOrder);

            // Grouping is finished before dispatch, so only the view model callback goes through
            // the dispatcher.
            _dispatcher.Dispatch(() => onLoadedContacts(contactGroups));
        }

        private IEnumerable<Group<Libs.App.Core.Contact>> ProcessContacts(Libs.App.Core.Contact[] contacts, string filterText,
                                                            ContactSortColumn sortColumn,
                                                            ContactSortOrder sortOrder)
        {
            // A new grouper is created per call with filter, column and order passed in, so no
            // grouper is shared between events.
            IOrderedContactGrouper orderedContactGrouper =
                _orderedContactGrouperFactory.CreateContactGrouper(filterText, sortColumn, sortOrder);

            return orderedContactGrouper.GroupContacts(contacts);
        }
    }
}
