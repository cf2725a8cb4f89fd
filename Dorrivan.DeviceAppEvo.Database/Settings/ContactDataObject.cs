/*
 * Row shape of the contacts table, with explicit conversions to and from Contact. Each list field
 * of a contact is stored as one comma-joined string, with commas inside entries escaped so the
 * list can be split back. Neither conversion copies Id, so a converted data object has Id 0 until
 * an insert assigns one.
 */
namespace Dorrivan.DeviceAppEvo.Database.Settings
{
    using System.Linq;
    using Dorrivan.Libs.App.Core;
    using SQLite;

    internal class ContactDataObject
    {
        public string Addresses { get; set; }

        public string EMailAddresses { get; set; }

        public string FaxNumbers { get; set; }

        public string GivenName { get; set; }

        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        public string FamilyName { get; set; }

        public string PhoneNumbers { get; set; }

        public string CompanyName { get; set; }

        /// <summary>
        /// A null data object converts to null.
        /// </summary>
        public static explicit operator Contact(ContactDataObject dataObject)
        {
            if (dataObject == null)
            {
                return null;
            }

            return new Contact
            {
                GivenName = dataObject.GivenName,
                FamilyName = dataObject.FamilyName,
                Addresses = Split(dataObject.Addresses),
                PhoneNumbers = Split(dataObject.PhoneNumbers),
                FaxNumbers = Split(dataObject.FaxNumbers),
                EMailAddresses = Split(dataObject.EMailAddresses),
                CompanyName = dataObject.CompanyName
            };
        }

        /// <summary>
        /// A null contact converts to null, and null arrays stay null columns.
        /// </summary>
        public static explicit operator ContactDataObject(Contact contact)
        {
            if (contact == null)
            {
                return null;
            }

            return new ContactDataObject
            {
                GivenName = contact.GivenName,
                FamilyName = contact.FamilyName,
                Addresses = Merge(contact.Addresses),
                EMailAddresses = Merge(contact.EMailAddresses),
                FaxNumbers = Merge(contact.FaxNumbers),
                PhoneNumbers = Merge(contact.PhoneNumbers),
                CompanyName = contact.CompanyName
            };
        }

        public override string ToString()
        {
            return $"{nameof(Id)}: {Id}, {nameof(GivenName)}: {GivenName}, {nameof(FamilyName)}: {FamilyName}";
        }

        private static string Merge(string[] stringsToMerge)
        {
            if (stringsToMerge == null)
            {
                return null;
            }

            // Commas inside entries are escaped before joining, so ["a,b", "c"] becomes "a%2Cb,c",
            // and an empty array becomes an empty string.
            return string.Join(",", stringsToMerge.Select(s => s.Replace(",", "%2C")));
        }

        private static string[] Split(string stringToSplit)
        {
            if (string.IsNullOrWhiteSpace(stringToSplit))
            {
                // A null column and an empty list therefore both read back as an empty array, not
                // null.
                return new string[] { };
            }

            // Splitting on the separator first and unescaping afterwards restores inner commas, so
            // "a%2Cb,c" gives ["a,b", "c"].
            return stringToSplit.Split(',').Select(s => s.Replace("%2C", ",")).ToArray();
        }
    }
}
