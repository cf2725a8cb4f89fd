/*
 * Exposes device contacts in two stages. GetBasicContacts lists structured-name rows with id,
 * display name and name parts. FillContact later adds phones, addresses, emails, company and a
 * re-read name for one contact. Both public methods take the same lock, so they never run
 * concurrently on one instance. FillContact builds a new ContactPartsResolver and address
 * formatter on each call, then writes into the Contact it was given and returns that same object.
 */
using Android.Content;
using Dorrivan.DeviceAppEvo.SystemServices.Contracts;
using System.Collections.Generic;
using Dorrivan.Libs.App.Core;
using Android.Database;
using Android.Provider;
using Dorrivan.DeviceAppEvo.Droid.Extensions;
using Dorrivan.Libs.App.Globalization.Contracts;

namespace Dorrivan.DeviceAppEvo.Droid.Services
{
    internal class ContactsService : IContactsService
    {
        private readonly IStringLocalizer _stringLocalizer;
        private readonly ContentResolver _contentResolver;
        /// <summary>
        /// Shared by both public methods so their provider queries on this instance run one at a
        /// time.
        /// </summary>
        private readonly object _lockObject = new object();

        public ContactsService(Context context, IStringLocalizer stringLocalizer)
        {
            _contentResolver = context.ContentResolver;
            _stringLocalizer = stringLocalizer;
        }

        /// <summary>
        /// One Contact is built per matching data row; the cursor is closed even if building a
        /// contact throws.
        /// </summary>
        public Contact[] GetBasicContacts()
        {
            lock (_lockObject)
            {
                var results = new List<Contact>();

                var queryCursor = QueryBasicContacts();
                try
                {
                    while (MoveToNextQueryEntry(queryCursor))
                    {
                        var contact = BuildBasicContact(queryCursor);
                        results.Add(contact);
                    }
                }
                finally
                {
                    queryCursor?.Close();
                }

                return results.ToArray();
            }
        }

        /// <summary>
        /// Mutates and returns the passed contact; its Id must already be set because it selects
        /// the detail rows.
        /// </summary>
        public Contact FillContact(Contact contact)
        {
            lock (_lockObject)
            {
                var resolver = CreateContactPartsResolver(contact.Id);
                return FillContactWithDetails(resolver, contact);
            }
        }

        /// <summary>
        /// GivenName and FamilyName are replaced by the resolver's values, which are empty strings
        /// when no name row exists, overwriting what GetBasicContacts had set.
        /// </summary>
        private Contact FillContactWithDetails(ContactPartsResolver resolver, Contact contact)
        {
            var (givenName, familyName) = resolver.GetFullName();
            contact.GivenName = givenName;
            contact.FamilyName = familyName;

            contact.PhoneNumbers = resolver.GetPhoneNumbers();
            contact.Addresses = resolver.GetAddresses();
            contact.EMailAddresses = resolver.GetEmailAddresses();
            contact.CompanyName = resolver.GetCompanyName();

            return contact;
        }

        /// <summary>
        /// Reads only the current row, so the caller must already have moved the cursor onto a row.
        /// </summary>
        private Contact BuildBasicContact(ICursor queryCursor)
        {
            var id = GetId(queryCursor);
            var displayName = GetDisplayName(queryCursor);
            var (givenName, familyName) = GetFullName(queryCursor);
            return new Contact()
            {
                Id = id,
                DisplayName = displayName,
                GivenName = givenName,
                FamilyName = familyName
            };
        }

        private (string GivenName, string FamilyName) GetFullName(ICursor queryCursor)
        {
            var givenName = queryCursor.GetString("data2");
            var familyName = queryCursor.GetString("data3");
            return (givenName, familyName);
        }

        private string GetId(ICursor cursor)
        {
            return cursor.GetString("contact_id");
        }

        private string GetDisplayName(ICursor cursor)
        {
            return cursor.GetString("data1");
        }

        private ContactPartsResolver CreateContactPartsResolver(string id)
        {
            return new ContactPartsResolver(_contentResolver, id, new ContactAddressFormatter(_stringLocalizer));
        }

        private bool MoveToNextQueryEntry(ICursor queryCursor)
        {
            return queryCursor.MoveToNext();
        }

        /// <summary>
        /// Selects data rows whose mimetype is the structured-name item type; for that type data1,
        /// data2 and data3 hold the display, given and family names. No sort order is passed, so
        /// row order is left to the provider.
        /// </summary>
        private ICursor QueryBasicContacts()
        {
            string where = "mimetype=?";
            string[] selectionArgs = { ContactsContract.CommonDataKinds.StructuredName.ContentItemType };
            string[] columns = { "contact_id", "data1", "data2", "data3" };
            return _contentResolver.Query(ContactsContract.Data.ContentUri, columns, where, selectionArgs, null);
        }
    }
}
