using Dorrivan.Libs.App.Core;

namespace Dorrivan.DeviceAppEvo.SystemServices.Contracts;

/// <summary>
/// Reads the phone book: first a cheap list of names, then the details of one contact.
/// </summary>
public interface IContactsService
{
    Contact[] GetBasicContacts();

    /// <summary>
    /// Fills in the details of a contact from the list and returns it.
    /// </summary>
    Contact FillContact(Contact contact);
}
