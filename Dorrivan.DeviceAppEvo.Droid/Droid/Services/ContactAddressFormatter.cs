/*
 * Turns contact address rows from a cursor into display strings, one per row, in cursor order.
 * Each row's address comes from the data1 column. When the cursor holds more than one row, a
 * localized header naming the address type is placed before it. The type code in data2 picks a
 * localized label, and a custom type takes its label from data3.
 */
using Android.Database;
using Dorrivan.DeviceAppEvo.Droid.Extensions;
using Dorrivan.Libs.App.Globalization.Contracts;
using System.Collections.Generic;

namespace Dorrivan.DeviceAppEvo.Droid.Services {
    public class ContactAddressFormatter {
        const string TYPE_CUSTOM = "0";
        const string TYPE_HOME = "1";
        const string TYPE_WORK = "2";
        const string TYPE_OTHER = "3";

        readonly IStringLocalizer _stringLocalizer;

        public ContactAddressFormatter(IStringLocalizer stringLocalizer) {
            _stringLocalizer = stringLocalizer;
        }

        /// <summary>
        /// Reads forward from the cursor's current position, so rows already passed are skipped and
        /// the cursor is left past its last row.
        /// </summary>
        public string[] GetFormattedAddresses(ICursor cursor) {
            List<string> addresses = new List<string>();

            while (cursor.MoveToNext())
            {
                string formattedAddress = string.Empty;

                // Count is the total number of rows, not the number left, so with two rows both
                // entries get a header and a single row gets only the bare address.
                if (HasMultipleAddresses(cursor))
                {
                    formattedAddress = GetFormattedAddressLabel(cursor);
                }

                formattedAddress += GetFormattedAddress(cursor);

                addresses.Add(formattedAddress);
            }

            return addresses.ToArray();
        }

        bool HasMultipleAddresses(ICursor cursor) {
            return cursor.Count > 1;
        }

        string GetFormattedAddressLabel(ICursor cursor)
        {
            string format = _stringLocalizer.GetString("Address");
            string addressLabel = GetAddressLabel(cursor);

            if (!IsEmpty(addressLabel))
            {
                // For example, type "1" with a home label of "Home" and "Address" localized as
                // "Address" gives "Address (Home):" plus a line break before the address.
                return string.Format(format + " ({0}):\r\n", addressLabel);
            }

            // A blank label drops the whole header, so that address appears bare even in a
            // multi-row list.
            return string.Empty;
        }

        string GetAddressLabel(ICursor cursor)
        {
            string label = string.Empty;

            CheckAddressType(cursor,
                onCustom: () => label = GetCustomAddressLabel(cursor),
                onHome: () => label = _stringLocalizer.GetString("AddressLabelTypeHome"),
                onWork: () => label = _stringLocalizer.GetString("AddressLabelTypeWork"),
                onOther: () => label = _stringLocalizer.GetString("AddressLabelTypeOther"),
                onUnknown: () => label = string.Empty);

            return label;
        }

        /// <summary>
        /// The type is compared as text, so any value other than "0" to "3", including null, falls
        /// through to onUnknown.
        /// </summary>
        void CheckAddressType(ICursor cursor, System.Action onCustom, System.Action onHome, System.Action onWork, System.Action onOther, System.Action onUnknown)
        {
            var type = GetAddressType(cursor);

            switch (type)
            {
                case TYPE_CUSTOM:
                    // A custom row with a blank data3 yields an empty label, which suppresses its
                    // header.
                    onCustom();
                    return;
                case TYPE_HOME:
                    onHome();
                    return;
                case TYPE_WORK:
                    onWork();
                    return;
                case TYPE_OTHER:
                    onOther();
                    return;
            }

            onUnknown();
        }

        #region Get address
        private string GetAddressType(ICursor cursor)
        {
            return cursor.GetString("data2");
        }

        private string GetCustomAddressLabel(ICursor cursor)
        {
            return cursor.GetString("data3");
        }

        bool IsEmpty(string s)
        {
            return string.IsNullOrWhiteSpace(s);
        }

        string GetFormattedAddress(ICursor cursor)
        {
            // A null address adds nothing, because string concatenation treats null as empty.
            return cursor.GetString("data1");
        }

        #endregion
    }
}
