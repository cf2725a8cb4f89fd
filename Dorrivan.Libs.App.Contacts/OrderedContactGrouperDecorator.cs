/*
 * Combines filtering, contact sorting, grouping and group sorting into one grouping call.
 */
using System.Collections.Generic;
using Dorrivan.Libs.App.Contacts.Contracts;
using Dorrivan.Libs.App.Core;

namespace Dorrivan.Libs.App.Contacts
{
    internal class OrderedContactGrouperDecorator : IOrderedContactGrouper
    {
        readonly IContactFilter _contactFilter;
        readonly IContactSorter _contactSorter;
        readonly ContactGroupSorter _contactGroupSorter;
        readonly IContactGrouper _contactGrouper;
        
        internal OrderedContactGrouperDecorator(IContactGrouper contactGrouper, IContactFilter contactFilter, IContactSorter contactSorter, ContactGroupSorter contactGroupSorter)
        {
            _contactFilter = contactFilter;
            _contactSorter = contactSorter;
            _contactGroupSorter = contactGroupSorter;
            _contactGrouper = contactGrouper;
        }

        public IEnumerable<Group<Contact>> GroupContacts(IEnumerable<Contact>contacts)
        {
            // The order matters: sorting before grouping keeps each group's contacts in sorted
            // order, since grouping preserves input order. Sorting groups last orders their
            // headers. Every step is deferred, so the pipeline reruns on each enumeration.
            var filteredContacts = _contactFilter.FilterContacts(contacts);
            var sortedContacts = _contactSorter.SortContacts(filteredContacts);
            var groupedContacts = _contactGrouper.GroupContacts(sortedContacts);
            return _contactGroupSorter.SortGroups(groupedContacts);
        }
    }
}
