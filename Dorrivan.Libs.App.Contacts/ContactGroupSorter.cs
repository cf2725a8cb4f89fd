/*
 * Orders contact groups by their header string, so that group headers come out ascending or
 * descending.
 */
using System.Collections.Generic;
using Dorrivan.Libs.App.Core;
using Dorrivan.Libs.App.Contacts.Contracts;
using System.Linq;

namespace Dorrivan.Libs.App.Contacts
{
    internal class ContactGroupSorter
    {
        private readonly ContactSortOrder _sortOrder;

        public ContactGroupSorter(ContactSortOrder sortOrder)
        {
            _sortOrder = sortOrder;
        }

        public IOrderedEnumerable<Group<Contact>> SortGroups(IEnumerable<Group<Contact>> groups)
        {
            // Any order other than Asc falls through to descending; headers compare with the
            // default string comparer, including "#" and "?".
            if(_sortOrder == ContactSortOrder.Asc)
                return groups.OrderBy(g => g.GroupHeader);
            return groups.OrderByDescending(g => g.GroupHeader);
        }
    }
}
