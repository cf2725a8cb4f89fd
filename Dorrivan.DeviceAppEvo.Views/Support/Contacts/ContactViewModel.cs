using System;
using System.Linq;

namespace Dorrivan.DeviceAppEvo.Views.Support.Contacts
{
    /// <summary>
    /// Read-only display form of a phone book contact: one name, and the addresses and phone
    /// numbers as one line each.
    /// </summary>
    public class ContactViewModel
    {
        public ContactViewModel(Libs.App.Core.Contact contact)
        {
            Contact = contact;
        }

        public Libs.App.Core.Contact Contact { get; }

        /// <summary>
        /// The contact's display name; without one its given and family name, and without those its
        /// company.
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(Contact?.DisplayName))
                {
                    return Contact.DisplayName;
                }

                var name = string.Join(" ", new[] { Contact?.GivenName, Contact?.FamilyName }.Where(part => !string.IsNullOrWhiteSpace(part)));
                return string.IsNullOrEmpty(name) ? CompanyName : name;
            }
        }

        public string CompanyName => Contact?.CompanyName;

        public string Addresses => JoinLines(Contact?.Addresses);

        public string PhoneNumbers => JoinLines(Contact?.PhoneNumbers);

        public string FirstEMailAddress => Contact?.EMailAddresses?.FirstOrDefault();

        /// <summary>
        /// Names the contact's row for UI tests: its phone book id, else its display name.
        /// </summary>
        public string Identifier => Contact?.Id ?? DisplayName;

        private static string JoinLines(string[] lines)
        {
            return lines == null ? null : string.Join(Environment.NewLine, lines);
        }
    }
}
