/*
 * Start, filter text, sort column and sort order go out as events; contacts come back grouped into
 * Group items through OnLoadedContacts.
 */
using System;
using System.Collections.Generic;
using Dorrivan.Libs.App.Contacts.Contracts;
using Dorrivan.Libs.App.Core;

namespace Dorrivan.DeviceAppEvo.Views
{
    public interface IListContactsViewModel
    {
        event Action Start;
        event Action<string> FilterContacts;
        event Action<ContactSortColumn> SortContacts;
        event Action<ContactSortOrder> ChangeSortOrder;
        void OnLoadedContacts(IEnumerable<Group<Libs.App.Core.Contact>> contactGroups);
    }
}
