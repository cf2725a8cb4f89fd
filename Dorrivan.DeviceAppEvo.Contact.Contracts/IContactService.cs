/*
 * Starts a phone call or an e-mail for a given address.
 */
namespace Dorrivan.DeviceAppEvo.Contact.Contracts
{
    public interface IContactService
    {
        void CallPhoneNumber(string phoneNumber);
        void ComposeEMail(string emailAddress);
    }
}
