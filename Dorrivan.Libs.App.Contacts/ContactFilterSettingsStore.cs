/*
 * Holds the current sort column, sort order and filter text, with Reset restoring defaults.
 */
using Dorrivan.Libs.App.Contacts.Contracts;

namespace Dorrivan.Libs.App.Contacts
{
    public class ContactFilterSettingsStore : IContactFilterSettingsStore
    {

        public ContactSortColumn SortColumn { get; set; }

        public ContactSortOrder SortOrder { get; set; }

        public string Filter { get; set; }

        public void Reset()
        {
            // The defaults are family name, ascending, and no filter.
            SortColumn = ContactSortColumn.FamilyName;
            SortOrder = ContactSortOrder.Asc;
            Filter = null;
        }
    }
}
