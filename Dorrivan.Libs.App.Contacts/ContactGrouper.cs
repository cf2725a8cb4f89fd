/*
 * Buckets contacts by a one-character header taken from the first non-empty name property, in a
 * priority list chosen by the sort column. Digit headers are merged into "#", and contacts with no
 * usable name go under "?". Group order and the order within each group follow the input order,
 * because GroupBy keeps first-appearance order.
 */
using System.Collections.Generic;
using Dorrivan.Libs.App.Contacts.Contracts;
using Dorrivan.Libs.App.Core;
using Dorrivan.Libs.App.Extensions;
using System.Linq;

namespace Dorrivan.Libs.App.Contacts
{
    public class ContactGrouper : IContactGrouper
    {
        readonly ContactSortColumn _sortColumn;
        /// <summary>
        /// Each sort column maps to a priority list of property names; a column missing from this
        /// map makes GetGroupKey throw KeyNotFoundException.
        /// </summary>
        readonly Dictionary<ContactSortColumn, IEnumerable<string>> _propertiesForSortColumn = new Dictionary<ContactSortColumn, IEnumerable<string>>
        {
            {ContactSortColumn.FamilyName, new[] { "FamilyName", "GivenName", "CompanyName"} },
            {ContactSortColumn.GivenName, new[] { "GivenName", "FamilyName", "CompanyName"} }
        };

        public ContactGrouper(ContactSortColumn sortColumn)
        {
            _sortColumn = sortColumn;
        }

        public IEnumerable<Group<Contact>> GroupContacts(IEnumerable<Contact> contacts)
        {
            return contacts.GroupBy(GetGroupKey).Select(g => new Group<Contact>(g, g.Key));
        }

        private string GetGroupKey(Contact contact)
        {
            return GetSingleKeyForNumericGroups(GetGroupKeyByProperties(contact, _propertiesForSortColumn[_sortColumn]));
        }

        private string GetGroupKeyByProperties(Contact contact, IEnumerable<string> properties)
        {
            // For example, under FamilyName, a contact with empty FamilyName and GivenName "anna"
            // gets key "A".
            foreach (var property in properties)
            {
                var groupKey = contact.GetPropertyValue<string>(property);
                if (!string.IsNullOrEmpty(groupKey))
                {
                    return groupKey.Substring(0, 1).ToUpperInvariant();
                }
            }
            // Reached when all listed properties are null or empty.
            return "?";
        }

        private string GetSingleKeyForNumericGroups(string originalKey)
        {
            // A single digit parses as an int, so a key of "3" (from "3M", say) becomes "#".
            if (IsNumeric(originalKey))
                return "#";
            return originalKey;
        }

        private bool IsNumeric(string key)
        {
            int result;
            return int.TryParse(key, out result);
        }
    }
}
