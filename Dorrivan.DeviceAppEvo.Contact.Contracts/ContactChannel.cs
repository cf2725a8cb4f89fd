/*
 * Pairs a channel kind with its string value.
 */
using System;

namespace Dorrivan.DeviceAppEvo.Contact.Contracts
{
    public struct ContactChannel
    {
        public enum ContactType
        {
            Phone,
            EMail,
            /// <summary>
            /// Alias: it shares Phone's underlying value, so the two compare equal.
            /// </summary>
            PhoneCall = Phone
        }
        public ContactType Type { get; set; }
        public string Value { get; set; }
    }
}
