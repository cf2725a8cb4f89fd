/*
 * Filters contacts by a case-insensitive substring match of the configured text against given or
 * family name. A blank filter returns the input unchanged. Matching is deferred, so it runs when
 * the result is enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using Dorrivan.Libs.App.Contacts.Contracts;
using Dorrivan.Libs.App.Core;

namespace Dorrivan.Libs.App.Contacts
{
    public class ContactFilter : IContactFilter
    {
        private readonly string _filterText;

        public ContactFilter(string filterText)
        {
            _filterText = filterText;
        }

        public IEnumerable<Contact> FilterContacts(IEnumerable<Contact> contacts)
        {
            // Null, empty or whitespace-only text disables filtering and returns the same sequence
            // object.
            if (string.IsNullOrWhiteSpace(_filterText))
            {
                return contacts;
            }

            // For example, filter "AN" matches given name "Hannah"; null names are skipped instead
            // of throwing.
            return contacts.Where(c => (c.GivenName != null && c.GivenName.ToLowerInvariant().Contains(_filterText.ToLowerInvariant())) ||
                                       (c.FamilyName != null && c.FamilyName.ToLowerInvariant().Contains(_filterText.ToLowerInvariant())));
        }
    }
}
