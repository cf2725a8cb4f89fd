namespace Dorrivan.Libs.App.Contacts.Contracts
{
    /// <summary>
    /// The name contacts are sorted and grouped by; FamilyName is the default value.
    /// </summary>
    public enum ContactSortColumn
    {
        FamilyName,
        GivenName
    }
}
