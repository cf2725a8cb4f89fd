/*
 * Narrows a sequence of contacts to the ones the filter keeps.
 */
using System.Collections.Generic;
using Dorrivan.Libs.App.Core;

namespace Dorrivan.Libs.App.Contacts.Contracts
{
    public interface IContactFilter
    {
        IEnumerable<Contact> FilterContacts(IEnumerable<Contact> contacts);
    }
}
