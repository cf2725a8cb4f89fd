/*
 * A Prism module that registers the contact channel selector, the contact service and the e-mail
 * validation types with the container; OnInitialized does nothing.
 */
using Dorrivan.DeviceAppEvo.Contact.Contracts;
using Dorrivan.DeviceAppEvo.Contact.Validation;
using Prism.Ioc;
using Prism.Modularity;

namespace Dorrivan.DeviceAppEvo.Contact
{
    public class ContactModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<IContactChannelSelector, ContactChannelSelector>();
            containerRegistry.Register<IContactService, ContactService>();
            // The three sub-validators share one interface, so each gets its own name to be
            // registered side by side.
            containerRegistry.Register<ISubEMailValidator, SenderEMailFormatEMailValidator>("SenderEMailFormatValidator");
            containerRegistry.Register<ISubEMailValidator, AnyContactInfoIsGivenEMailValidator>("AnyContactIsGivenValidator");
            containerRegistry.Register<ISubEMailValidator, MessageIsSetEMailValidator>("MessageIsSetValidator");
            containerRegistry.Register<IEMailValidator, EMailValidator>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            // nothing to do
        }
    }
}
