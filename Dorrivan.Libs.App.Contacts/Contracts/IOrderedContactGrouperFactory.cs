/*
 * Builds a grouper from a filter text, a sort column and a sort order.
 */
namespace Dorrivan.Libs.App.Contacts.Contracts
{
    public interface IOrderedContactGrouperFactory
    {
        IOrderedContactGrouper CreateContactGrouper(string filter, ContactSortColumn sortColumn, ContactSortOrder sortOrder);
    }
}
