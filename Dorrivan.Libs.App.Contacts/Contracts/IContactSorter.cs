/*
 * Returns the given contacts in the sorter's own order.
 */
using System.Collections.Generic;
using Dorrivan.Libs.App.Core;

namespace Dorrivan.Libs.App.Contacts.Contracts
{
    public interface IContactSorter
    {
        IEnumerable<Contact> SortContacts(IEnumerable<Contact> contacts);
    }
}
