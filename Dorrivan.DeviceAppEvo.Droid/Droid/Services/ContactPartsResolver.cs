/*
 * Reads the detail rows of one contact, chosen by its id, from the Android contacts provider and
 * turns them into name, phone, email, postal address and company values. Each public getter runs
 * its own query through QueryFilteredById, which filters by the stored Id and, for the generic
 * data table, also by a mimetype. Each getter then reads the cursor and closes it in a finally
 * block. Postal rows are handed to ContactAddressFormatter for formatting. No cursor is held
 * between calls, so the getters can be called in any order.
 */
using Android.Content;
using Android.Database;
using Dorrivan.DeviceAppEvo.Droid.Extensions;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Dorrivan.DeviceAppEvo.Droid.Services
{
    internal class ContactPartsResolver
    {
        private readonly ContentResolver _contentResolver;
        private readonly ContactAddressFormatter _contactAddressFormatter;

        public ContactPartsResolver(ContentResolver contentResolver, string id, ContactAddressFormatter contactAddressFormatter)
        {
            _contentResolver = contentResolver;
            Id = id;
            _contactAddressFormatter = contactAddressFormatter;
        }

        public string Id { get; }

        /// <summary>
        /// Queries the structured postal table for this contact and passes the open cursor to the
        /// formatter, which builds the strings; the cursor is closed afterwards even if formatting
        /// throws.
        /// </summary>
        public string[] GetAddresses()
        {
            var queryCursor = QueryFilteredById(Android.Provider.ContactsContract.CommonDataKinds.StructuredPostal.ContentUri);
            try
            {
                return _contactAddressFormatter.GetFormattedAddresses(queryCursor);
            }
            finally
            {
                queryCursor?.Close();
            }
        }

        /// <summary>
        /// Returns data1 of the first organization row for this contact, or null when there is
        /// none; any further organization rows are ignored.
        /// </summary>
        public string GetCompanyName()
        {
            var queryCursor = QueryFilteredById(Android.Provider.ContactsContract.Data.ContentUri, "vnd.android.cursor.item/organization");

            try
            {
                return queryCursor.MoveToNext()
                    ? queryCursor.GetString("data1")
                    : null;
            }
            finally
            {
                queryCursor?.Close();
            }
        }

        /// <summary>
        /// Collects data1 from every email row in cursor order; unlike GetPhoneNumbers, duplicates
        /// are kept.
        /// </summary>
        public string[] GetEmailAddresses()
        {
            var queryCursor = QueryFilteredById(Android.Provider.ContactsContract.CommonDataKinds.Email.ContentUri);

            var addresses = new List<string>();
            try
            {
                while (queryCursor.MoveToNext())
                {
                    var value = queryCursor.GetString("data1");
                    addresses.Add(value);
                }
            }
            finally
            {
                queryCursor?.Close();
            }

            return addresses.ToArray();
        }

        /// <summary>
        /// Reads the given name from data2 and the family name from data3 of the first name row
        /// only.
        /// </summary>
        public (string givenName, string familyName) GetFullName()
        {
            var queryCursor = QueryFilteredById(Android.Provider.ContactsContract.Data.ContentUri, "vnd.android.cursor.item/name");
            try
            {
                if (queryCursor.MoveToNext())
                {
                    var givenName = queryCursor.GetString("data2");
                    var familyName = queryCursor.GetString("data3");
                    return (givenName, familyName);
                }
            }
            finally
            {
                queryCursor?.Close();
            }

            // Reached only when no name row exists, so the caller gets empty strings rather than
            // null, unlike GetCompanyName.
            return (string.Empty, string.Empty);
        }

        /// <summary>
        /// Collects data1 from every phone row and drops exact duplicates, so "123" stored twice
        /// appears once, while "1 23" and "123" are both kept.
        /// </summary>
        public string[] GetPhoneNumbers()
        {
            var queryCursor = QueryFilteredById(Android.Provider.ContactsContract.CommonDataKinds.Phone.ContentUri);

            var numbers = new List<string>();
            try
            {
                while (queryCursor.MoveToNext())
                {
                    var value = queryCursor.GetString("data1");
                    numbers.Add(value);
                }
            }
            finally
            {
                queryCursor?.Close();
            }

            return numbers.Distinct().ToArray();
        }

        private (string Name, string Value, int Index) GetColumnByIndex(ICursor queryCursor, int columnIndex)
        {
            var name = queryCursor.GetColumnName(columnIndex);
            var value = queryCursor.GetString(columnIndex);
            return (name, value, columnIndex);
        }

        private IEnumerable<int> GetColumnIndices(ICursor queryCursor) => Enumerable.Range(0, queryCursor.ColumnCount);

        /// <summary>
        /// Lazily yields one (name, value, index) tuple per column of the current row, so the
        /// cursor must stay open and on that row while the sequence is enumerated.
        /// </summary>
        private IEnumerable<(string Name, string Value, int Index)> GetColumns(ICursor queryCursor)
        {
            foreach (var columnIndex in GetColumnIndices(queryCursor))
            {
                yield return GetColumnByIndex(queryCursor, columnIndex);
            }
        }

        /// <summary>
        /// The Conditional attribute makes the compiler drop calls to this method in builds without
        /// DEBUG defined.
        /// </summary>
        [Conditional("DEBUG")]
        private void OutputColumnNamesAndValue(ICursor queryCursor)
        {
            foreach (var cursorValues in GetColumns(queryCursor))
            {
                WriteColumnInfo(cursorValues.Name, cursorValues.Value, cursorValues.Index);
            }
        }

        /// <summary>
        /// The id always binds to the first placeholder, and a non-blank mimeType binds to a
        /// second. For example, GetCompanyName gets "contact_id=? AND mimetype=?" with [Id,
        /// organization type], while GetPhoneNumbers gets "contact_id=?" with [Id]. Values go in as
        /// selection arguments, not into the string itself.
        /// </summary>
        private ICursor QueryFilteredById(Android.Net.Uri uri, string mimeType = null)
        {
            var parameters = new List<string>();
            var str_where = "contact_id=?";
            parameters.Add(Id);
            if (!string.IsNullOrWhiteSpace(mimeType))
            {
                parameters.Add(mimeType);
                str_where += " AND mimetype=?";
            }

            // The projection covers data1, data2 and data3, the only columns the getters read by
            // name.
            var queryTerms = new[] { "data1", "data1", "data1", "data1", "data3", "data2" };
            return _contentResolver.Query(uri, queryTerms, str_where, parameters.ToArray(), null, null);
        }

        private void WriteColumnInfo(string name, string value, int index)
        {
        }
    }
}
