// Stand-in for Xamarin.Auth: AccountStore.Create() keeps the accounts of every service in one JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Auth
{
    public abstract class AccountStore
    {
        /// <summary>Phone host hook: the JSON file the accounts are kept in.</summary>
        public static string FilePath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Xamarin.Auth", "accounts.json");

        /// <summary>
        /// Xamarin.Auth's Create() gives a store backed by the platform's keychain or keystore;
        /// this stub keeps every account, token properties included, as plain JSON text in the one
        /// file at FilePath.
        /// </summary>
        public static AccountStore Create() => new JsonFileAccountStore();

        public abstract Task<List<Account>> FindAccountsForServiceAsync(string serviceId);

        public abstract Task SaveAsync(Account account, string serviceId);

        public abstract Task DeleteAsync(Account account, string serviceId);

        private class JsonFileAccountStore : AccountStore
        {
            private static readonly object FileLock = new object();

            public override Task<List<Account>> FindAccountsForServiceAsync(string serviceId)
            {
                lock (FileLock)
                {
                    return Task.FromResult(Read().Where(e => e.Service == serviceId)
                        .Select(e => new Account(e.Username, e.Properties)).ToList());
                }
            }

            /// <summary>An account of the same service and user name is replaced.</summary>
            public override Task SaveAsync(Account account, string serviceId)
            {
                lock (FileLock)
                {
                    var entries = Read().Where(e => !Matches(e, account, serviceId)).ToList();
                    entries.Add(new Entry { Service = serviceId, Username = account.Username, Properties = account.Properties });
                    Write(entries);
                }

                return Task.CompletedTask;
            }

            public override Task DeleteAsync(Account account, string serviceId)
            {
                lock (FileLock)
                {
                    Write(Read().Where(e => !Matches(e, account, serviceId)).ToList());
                }

                return Task.CompletedTask;
            }

            private static bool Matches(Entry entry, Account account, string serviceId) =>
                entry.Service == serviceId && entry.Username == account.Username;

            private static List<Entry> Read() =>
                File.Exists(FilePath) ? JsonSerializer.Deserialize<List<Entry>>(File.ReadAllText(FilePath)) : new List<Entry>();

            private static void Write(List<Entry> entries)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
                File.WriteAllText(FilePath, JsonSerializer.Serialize(entries));
            }

            private class Entry
            {
                public string Service { get; set; }
                public string Username { get; set; }
                public Dictionary<string, string> Properties { get; set; }
            }
        }
    }
}
