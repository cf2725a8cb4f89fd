/*
 * Extension methods that keep OAuth token data in a Xamarin.Auth Account's property dictionary.
 * Response values are merged in, overwriting existing keys. The expiry is computed from the
 * "expires_in" seconds and stored under a constants key as an RFC1123 string, and the refresh
 * check compares that stored time with now.
 */
using System;
using System.Collections.Generic;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Xamarin.Auth;

namespace Dorrivan.Libs.App.Backup.GoogleDrive {
    internal static class AccountExtensions {
        /// <summary>
        /// Must be assigned before MustBeRefreshed or UpdateExpiryTimestamp runs; both read the
        /// current time from it.
        /// </summary>
        public static ITimestampProvider TimestampProvider { get; set; }

        public static void SetValuesFromDictionary(this Account account, IDictionary<string, string> responseValues) {
            // Keys that already exist are overwritten and new ones are added. Properties whose
            // keys are absent from the response stay untouched.
            foreach (var kvp in responseValues) {
                if (!account.Properties.ContainsKey(kvp.Key)) {
                    account.Properties.Add(kvp.Key, kvp.Value);
                } else {
                    account.Properties[kvp.Key] = kvp.Value;
                }
            }
        }

        public static bool MustBeRefreshed(this Account account) {
            var currentTimestamp = TimestampProvider.GetTimestamp();

            // A refresh is needed when the expiry is missing, fails to parse, or is at or before
            // now. For example, an expiry of 10:00:00 checked at exactly 10:00:00 already counts
            // as expired.
            return !account.Properties.ContainsKey(GoogleDriveConstants.AccountPropertyExpiry) ||
                   !DateTime.TryParse(account.Properties[GoogleDriveConstants.AccountPropertyExpiry],
                       out DateTime expiresAtTimestamp) ||
                   (currentTimestamp.ToUniversalTime() >= expiresAtTimestamp.ToUniversalTime());
        }

        public static void UpdateExpiryTimestamp(this Account account) {
            var expiresAtTimestamp = GetExpiresAtTimestampUtc(account);

            SetExpiryInAccount(account, expiresAtTimestamp);
        }

        private static DateTime GetExpiresAtTimestampUtc(Account account) {
            var currentTimestamp = TimestampProvider.GetTimestamp();

            // The value is in seconds and is shortened by five. A token reported as 3600 is
            // therefore treated as expiring 3595 seconds from now. A missing key or a non-integer
            // value throws.
            var expiresInTimespan = TimeSpan.FromSeconds(int.Parse(account.Properties["expires_in"]))
                .Add(TimeSpan.FromSeconds(-5));

            return currentTimestamp.ToUniversalTime().Add(expiresInTimespan);
        }

        private static void SetExpiryInAccount(Account account, DateTime expiresAtTimestamp) {
            // The "R" format keeps whole seconds only, so fractions of a second are dropped from
            // the stored expiry.
            var expiresAtTimestampAsString = expiresAtTimestamp.ToString("R");

            if (account.Properties.ContainsKey(GoogleDriveConstants.AccountPropertyExpiry)) {
                account.Properties[GoogleDriveConstants.AccountPropertyExpiry] = expiresAtTimestampAsString;
            } else {
                account.Properties.Add(GoogleDriveConstants.AccountPropertyExpiry, expiresAtTimestampAsString);
            }
        }
    }
}
