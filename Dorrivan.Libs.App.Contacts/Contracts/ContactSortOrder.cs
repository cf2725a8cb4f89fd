namespace Dorrivan.Libs.App.Contacts.Contracts
{
    /// <summary>
    /// Ascending is the default value; Asc is the short name the sorters use for the same value.
    /// </summary>
    public enum ContactSortOrder
    {
        Ascending,
        Descending,
        Asc = Ascending
    }
}
