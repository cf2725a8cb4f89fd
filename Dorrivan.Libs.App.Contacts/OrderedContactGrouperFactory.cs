/*
 * Builds a new ordered grouper for each call. The sort column picks both the sort-key priority and
 * the grouping priority, and the sort order applies to contacts and groups alike.
 */
using System.Collections.Generic;
using Dorrivan.Libs.App.Contacts.Contracts;

namespace Dorrivan.Libs.App.Contacts
{
    public class OrderedContactGrouperFactory : IOrderedContactGrouperFactory
    {
        readonly Dictionary<ContactSortColumn, string[]>_sortingProperties = new Dictionary<ContactSortColumn, string[]>
        {
            {ContactSortColumn.FamilyName, new[] { "FamilyName", "GivenName", "CompanyName"} },
            {ContactSortColumn.GivenName, new[] { "GivenName", "FamilyName", "CompanyName"} }
        };

        public IOrderedContactGrouper CreateContactGrouper(string filter, ContactSortColumn sortColumn, ContactSortOrder sortOrder)
        {
            // A sort column absent from the dictionary throws KeyNotFoundException when the
            // sorter's mapper arguments are evaluated.
            var filteringAndSorting = new OrderedContactGrouperDecorator(new ContactGrouper(sortColumn),
                new ContactFilter(filter), 
                new ContactSorter(sortOrder, new ContactSortingPropertyMapper(_sortingProperties[sortColumn])),
                new ContactGroupSorter(sortOrder));
            return filteringAndSorting;
        }
    }
}
