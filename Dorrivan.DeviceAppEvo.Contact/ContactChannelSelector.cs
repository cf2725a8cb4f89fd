/*
 * Turns a contact's e-mail addresses and phone numbers into ContactChannel values and reports the
 * outcome through callbacks instead of return values. A dictionary keyed by channel type holds one
 * extraction function per type, and both public methods read channels through it. A null address
 * or number list yields an empty sequence, so a contact with missing lists counts as having no
 * channels of that type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorrivan.DeviceAppEvo.Contact.Contracts;

namespace Dorrivan.DeviceAppEvo.Contact
{
    internal class ContactChannelSelector : IContactChannelSelector
    {
        private readonly Dictionary<ContactChannel.ContactType, Func<Libs.App.Core.Contact, IEnumerable<ContactChannel>>> _extractChannelsFunctions;

        public ContactChannelSelector()
        {
            _extractChannelsFunctions = new Dictionary<ContactChannel.ContactType, Func<Libs.App.Core.Contact, IEnumerable<ContactChannel>>>
            {
                {
                    ContactChannel.ContactType.EMail,
                    contact => contact.EMailAddresses?.Select(email => new ContactChannel
                    {
                        Value = email,
                        Type = ContactChannel.ContactType.EMail
                    }) ?? Enumerable.Empty<ContactChannel>()
                },
                {
                    ContactChannel.ContactType.Phone,
                    contact => contact.PhoneNumbers?.Select(phoneNumber => new ContactChannel
                    {
                        Value = phoneNumber,
                        Type = ContactChannel.ContactType.Phone
                    }) ?? Enumerable.Empty<ContactChannel>()
                }
            };
        }

        /// <summary>
        /// Calls onHasNoChannels only when neither the e-mail nor the phone extractor yields any
        /// entry; otherwise it passes every channel of every registered type.
        /// </summary>
        public void GetContactChannels(Libs.App.Core.Contact contact, Action<ContactChannel[]> onHasContactChannels, Action onHasNoChannels)
        {
            if (!HasContactChannelsOfType(contact, ContactChannel.ContactType.EMail) &&
                !HasContactChannelsOfType(contact, ContactChannel.ContactType.Phone))
            {
                onHasNoChannels.Invoke();
                return;
            }

            // The extractors run again here, because the checks above only looked for a first
            // element.
            onHasContactChannels.Invoke(GetAllChannels(contact).ToArray());
        }

        public void HasSingleContactChannel(Libs.App.Core.Contact contact, ContactChannel.ContactType contactType,
            Action<string> onHasSingleChannel, Action onNoSingleContactChannel)
        {
            // A type with no extractor can never have a single channel, so it goes straight to the
            // negative callback.
            if (!_extractChannelsFunctions.ContainsKey(contactType))
            {
                onNoSingleContactChannel.Invoke();
                return;
            }

            var allChannels = GetAllChannels(contact).ToArray();
            var channelsOfType = allChannels.Where(c => c.Type == contactType).ToArray();

            // The contact must have exactly one channel in total, not just one of the asked type.
            // For example, one e-mail plus one phone number gives allChannels.Length 2, so asking
            // for EMail still calls onNoSingleContactChannel.
            if (channelsOfType.Length == 1 && allChannels.Length == 1)
                onHasSingleChannel.Invoke(channelsOfType[0].Value);
            else
                onNoSingleContactChannel.Invoke();
        }

        private bool HasContactChannelsOfType(Libs.App.Core.Contact contact,
            ContactChannel.ContactType type)
        {
            // ContainsKey guards the indexer, which would throw KeyNotFoundException for an
            // unregistered type.
            return _extractChannelsFunctions.ContainsKey(type) && _extractChannelsFunctions[type]
                .Invoke(contact)
                .Any();
        }

        private IEnumerable<ContactChannel> GetAllChannels(Libs.App.Core.Contact contact)
        {
            // The result is lazy, so each enumeration invokes the extractors again.
            return _extractChannelsFunctions.Values
                .Select(func => func.Invoke(contact))
                .SelectMany(c => c);
        }
    }
}
