/*
 * Events start the flow, ask to contact service, or pass on a string to call or e-mail; the On
 * methods report what was found: no phone numbers, no contact set up, a contact, none, or several
 * channels to choose from.
 */
using Dorrivan.DeviceAppEvo.Contact.Contracts;
using System;

namespace Dorrivan.DeviceAppEvo.Views
{
    public interface IContactServiceViewmodel
    {
        event Action ContactService;
        event Action<string> CallPhoneNumber;
        event Action<string> ComposeEMail;
        event Action Start;

        void OnHasNoPhoneNumbers();
        void OnNoContactIsSetUp();
        void PromptContactChannel(ContactChannel[] contactChannels);
        void OnInitializeWithContact(Libs.App.Core.Contact contact);
        void OnInitializeWithoutContact();
    }
}
