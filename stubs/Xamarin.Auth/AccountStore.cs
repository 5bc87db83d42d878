// Stand-in for Xamarin.Auth's Account and AccountStore: accounts per service id kept in a JSON
// file in the app's data folder (SpecialFolder.Personal), so they survive a restart of the app.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Xamarin.Auth
{
    public class Account
    {
        public string Username { get; set; }
        public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
    }

    public class AccountStore
    {
        static readonly string FilePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), "accountstore.json");

        /// <summary>
        /// The context is ignored here; Xamarin.Auth's Android store uses it to open a
        /// password-protected key store file in the app's private storage, whereas this stub writes
        /// plain JSON.
        /// </summary>
        public static AccountStore Create(Android.Content.Context context) => new AccountStore();

        public IEnumerable<Account> FindAccountsForService(string serviceId)
        {
            return Load().TryGetValue(serviceId, out var accounts) ? accounts : new List<Account>();
        }

        public void Save(Account account, string serviceId)
        {
            var all = Load();
            if (!all.TryGetValue(serviceId, out var accounts))
                all[serviceId] = accounts = new List<Account>();
            accounts.RemoveAll(a => a.Username == account.Username);
            accounts.Add(account);
            Store(all);
        }

        public void Delete(Account account, string serviceId)
        {
            var all = Load();
            if (all.TryGetValue(serviceId, out var accounts))
                accounts.RemoveAll(a => a.Username == account.Username);
            Store(all);
        }

        static Dictionary<string, List<Account>> Load()
        {
            return File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, List<Account>>>(File.ReadAllText(FilePath))
                : new Dictionary<string, List<Account>>();
        }

        static void Store(Dictionary<string, List<Account>> all)
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(all));
        }
    }
}
