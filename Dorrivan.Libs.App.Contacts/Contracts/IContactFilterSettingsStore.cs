namespace Dorrivan.Libs.App.Contacts.Contracts
{
    /// <summary>
    /// Keeps the contact list's sort and filter choices between visits of the list.
    /// </summary>
    public interface IContactFilterSettingsStore
    {
        ContactSortColumn SortColumn { get; set; }

        ContactSortOrder SortOrder { get; set; }

        string Filter { get; set; }

        void Reset();
    }
}
