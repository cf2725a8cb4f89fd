using System.Collections.Generic;
using Dorrivan.Libs.App.Core;

namespace Dorrivan.Libs.App.Contacts.Contracts
{
    public interface IContactGrouper
    {
        IEnumerable<Group<Contact>> GroupContacts(IEnumerable<Contact> contacts);
    }

    /// <summary>
    /// A grouper that also filters and sorts the contacts and orders the groups.
    /// </summary>
    public interface IOrderedContactGrouper : IContactGrouper
    {
    }
}
