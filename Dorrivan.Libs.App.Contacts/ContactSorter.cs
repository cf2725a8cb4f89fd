/*
 * Sorts contacts by a string key that the mapper derives from each contact, either ascending or
 * descending. It picks the LINQ sort method as a delegate and then applies it with the mapper's
 * method as the key selector. The result is deferred and is computed on enumeration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorrivan.Libs.App.Contacts.Contracts;
using Dorrivan.Libs.App.Core;

namespace Dorrivan.Libs.App.Contacts
{
    public class ContactSorter : IContactSorter
    {
        private readonly ContactSortOrder _sortOrder;
        private readonly ContactSortingPropertyMapper _sortingPropertyMapper;

        public ContactSorter(ContactSortOrder sortOrder, ContactSortingPropertyMapper sortingPropertyMapper)
        {
            _sortOrder = sortOrder;
            _sortingPropertyMapper = sortingPropertyMapper;
        }

        public IEnumerable<Contact> SortContacts(IEnumerable<Contact> contacts)
        {
            var sortColumn = GetSortColumnSelector();
            var sortFunction = GetSortFunction(_sortOrder);
            return sortFunction(contacts, sortColumn);
        }

        private static Func<IEnumerable<Contact>, Func<Contact, string>, IOrderedEnumerable<Contact>> GetSortFunction(ContactSortOrder sortOrder)
        {
            // Any order other than Asc gives descending; method groups bind to the Enumerable
            // overloads without a comparer, so the default string comparer is used.
            if(sortOrder == ContactSortOrder.Asc)
                return Enumerable.OrderBy;
            return Enumerable.OrderByDescending;
        }

        private Func<Contact, string> GetSortColumnSelector()
        {
            return _sortingPropertyMapper.MapSortingProperty;
        }
    }
}
