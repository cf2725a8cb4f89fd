/*
 * Opens the device's dialer or mail app by handing a tel: or mailto: URI to Prism's
 * IDeviceService.
 */
using System;
using Dorrivan.DeviceAppEvo.Contact.Contracts;
using Prism.Services;

namespace Dorrivan.DeviceAppEvo.Contact
{
    internal class ContactService : IContactService
    {
        private readonly IDeviceService _deviceService;

        public ContactService(IDeviceService deviceService)
        {
            _deviceService = deviceService;
        }

        public void CallPhoneNumber(string phoneNumber)
        {
            // The number is appended exactly as given, with no encoding, before the Uri is built.
            _deviceService.OpenUri(new Uri("tel:" + phoneNumber));
        }

        public void ComposeEMail(string emailAddress)
        {
            _deviceService.OpenUri(new Uri("mailto:" + emailAddress));
        }
    }
}
