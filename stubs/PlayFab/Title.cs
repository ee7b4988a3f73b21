// Stand-in for a PlayFab title's backend, in-process: catalogs, random result tables and the start of a
// new account come from title.json; accounts, inventories, currencies, user data, display names and
// friends are kept in memory for the process, or in Accounts.json of the folder that GAME_SAVE_DIR
// names (Host.SaveFolder), read at the start and written after each frame's answers. Every answer is
// queued and given on a later frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using PlayFab.ClientModels;
using PlayFab.ServerModels;
using UnityEngine;

namespace PlayFab
{
    // One player account of the title.
    internal class Account
    {
        public string PlayFabId;
        public string CustomId;
        public string Email;
        public string Username;
        public string Password;
        public string DisplayName;
        public readonly List<ItemInstance> Inventory = new List<ItemInstance>();
        public readonly Dictionary<string, int> Currencies = new Dictionary<string, int>();
        public readonly Dictionary<string, UserDataRecord> Data = new Dictionary<string, UserDataRecord>();
        public readonly List<string> Friends = new List<string>();
    }

    // Thrown by a call's work to answer with a PlayFabError.
    internal class TitleException : Exception
    {
        public readonly PlayFabError Error;

        public TitleException(PlayFabErrorCode code, string message, int httpCode = 400, Dictionary<string, List<string>> details = null)
            : base(message)
        {
            Error = new PlayFabError { Error = code, ErrorMessage = message, HttpCode = httpCode, ErrorDetails = details };
        }
    }

    internal static class Title
    {
        // ---- title.json ----------------------------------------------------------------------------

        class TitleFile
        {
            public Dictionary<string, List<TitleItem>> catalogs;
            public Dictionary<string, List<TitleTable>> randomResultTables;
            public NewAccount newAccount;
        }

        class TitleItem
        {
            public string ItemId;
            public string ItemClass;
            public string DisplayName;
            public Dictionary<string, string> CustomData;
            public Dictionary<string, uint> VirtualCurrencyPrices;
            public CatalogItemContainerInfo Container;
            // Set for a consumable: an instance carries RemainingUses and grants stack on it.
            public int? UsageCount;
        }

        class TitleTable
        {
            public string TableId;
            public List<ResultTableNode> Nodes;
        }

        class NewAccount
        {
            public List<Grant> inventory;
            public Dictionary<string, int> virtualCurrency;
        }

        class Grant
        {
            public string ItemId;
            public string CatalogVersion;
            public int Count = 1;
        }

        // The catalog CustomData keys that the game reads from an item instance; a new instance gets
        // these from its catalog item.
        static readonly string[] instanceKeys = { "Quality", "Level", "LvMa", "LvOf", "LvMe", "colors", "Cards" };

        static TitleFile file;
        static readonly List<Account> accounts = new List<Account>();
        static readonly List<Action> pending = new List<Action>();
        static Account current;

        static Title()
        {
            Reset();
            Host.FrameStarted += AnswerPending;
            Host.HostReset += Reset;
        }

        static void Reset()
        {
            file = null;
            accounts.Clear();
            pending.Clear();
            current = null;
            string saved = SavedAccounts;
            if (saved != null && File.Exists(saved)) accounts.AddRange(JsonConvert.DeserializeObject<List<Account>>(File.ReadAllText(saved)));
        }

        static string SavedAccounts { get { string folder = Host.SaveFolder; return folder == null ? null : Path.Combine(folder, "Accounts.json"); } }

        static TitleFile Data
        {
            get
            {
                if (file == null)
                {
                    string path = Path.Combine(AppContext.BaseDirectory, "PlayFab", "title.json");
                    file = JsonConvert.DeserializeObject<TitleFile>(File.ReadAllText(path), new StringEnumConverter());
                    file.catalogs = file.catalogs ?? new Dictionary<string, List<TitleItem>>();
                    file.randomResultTables = file.randomResultTables ?? new Dictionary<string, List<TitleTable>>();
                    file.newAccount = file.newAccount ?? new NewAccount();
                }
                return file;
            }
        }

        // ---- the answer queue ----------------------------------------------------------------------

        /// <summary>Queues a call: on a later frame its work runs against the title's state, and its
        /// result (or the PlayFabError that the work threw) goes to the caller's callback.</summary>
        internal static void Answer<TResult>(string api, Func<TResult> work, Action<TResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            // A work that throws anything other than a TitleException (such as GrantItem's
            // InvalidDataException for an item missing from title.json) is caught and logged by
            // AnswerPending, so neither callback runs, unlike the PlayFab SDK, which answers a
            // failed call through its error callback.
            pending.Add(() =>
            {
                TResult result;
                try { result = work(); }
                catch (TitleException e)
                {
                    e.Error.Api = api;
                    Deliver(() => errorCallback?.Invoke(e.Error));
                    return;
                }
                Deliver(() => resultCallback?.Invoke(result));
            });
        }

        static void Deliver(Action callback)
        {
            try { callback(); }
            catch (Exception e) { Host.LogException(e); }
        }

        // Answers what was queued before this frame; calls made by the callbacks wait for the next one.
        static void AnswerPending()
        {
            if (pending.Count == 0) return;
            Action[] due = pending.ToArray();
            pending.Clear();
            foreach (Action answer in due)
            {
                try { answer(); }
                catch (Exception e) { Host.LogException(e); }
            }
            string saved = SavedAccounts;
            // Accounts.json is rewritten only after a frame that had queued answers, even when
            // those answers changed nothing, and not at all while Host.SaveFolder is null.
            if (saved != null) File.WriteAllText(saved, JsonConvert.SerializeObject(accounts));
        }

        // ---- accounts ------------------------------------------------------------------------------

        internal static Account Current
        {
            get
            {
                if (current == null) throw new TitleException(PlayFabErrorCode.NotAuthenticated, "This API method requires a logged-in player.", 401);
                return current;
            }
        }

        internal static void CheckLogin() { Account account = Current; }

        internal static void LogIn(Account account) { current = account; }

        internal static string NewId() { return Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant(); }

        internal static Account Find(Func<Account, bool> match) { return accounts.FirstOrDefault(match); }

        internal static bool Same(string a, string b) { return a != null && b != null && string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }

        internal static Account ById(string playFabId)
        {
            Account account = Find(a => a.PlayFabId == playFabId);
            if (account == null) throw new TitleException(PlayFabErrorCode.AccountNotFound, "No account with the PlayFabId " + playFabId + ".");
            return account;
        }

        /// <summary>Makes an account with the title's starting items and currencies.</summary>
        internal static Account Create()
        {
            var account = new Account { PlayFabId = NewId() };
            NewAccount start = Data.newAccount;
            if (start.virtualCurrency != null)
            {
                foreach (var currency in start.virtualCurrency) account.Currencies[currency.Key] = currency.Value;
            }
            if (start.inventory != null)
            {
                foreach (Grant grant in start.inventory) GrantItem(account, grant.CatalogVersion, grant.ItemId, grant.Count);
            }
            accounts.Add(account);
            return account;
        }

        // ---- catalogs and inventories --------------------------------------------------------------

        static TitleItem FindItem(string catalog, string itemId)
        {
            List<TitleItem> items;
            if (catalog == null || !Data.catalogs.TryGetValue(catalog, out items)) return null;
            return items.FirstOrDefault(i => i.ItemId == itemId);
        }

        /// <summary>Adds count of a catalog item: a consumable stacks its uses on one instance, any other item
        /// gets count instances, each with a fresh ItemInstanceId.</summary>
        internal static void GrantItem(Account account, string catalog, string itemId, int count)
        {
            TitleItem item = FindItem(catalog, itemId);
            if (item == null) throw new InvalidDataException("title.json: no item " + itemId + " in catalog " + catalog);
            if (item.UsageCount.HasValue)
            {
                ItemInstance stack = account.Inventory.FirstOrDefault(i => i.ItemId == itemId && i.CatalogVersion == catalog);
                if (stack != null)
                {
                    stack.RemainingUses = (stack.RemainingUses ?? 0) + item.UsageCount.Value * count;
                    return;
                }
                ItemInstance instance = NewInstance(catalog, item);
                instance.RemainingUses = item.UsageCount.Value * count;
                account.Inventory.Add(instance);
                return;
            }
            for (int i = 0; i < count; i++) account.Inventory.Add(NewInstance(catalog, item));
        }

        static ItemInstance NewInstance(string catalog, TitleItem item)
        {
            // Unlike PlayFab, where a new item instance starts with no CustomData of its own, an
            // instance here starts with the catalog item's values for the instanceKeys; it stays
            // null when the item has none of those keys.
            Dictionary<string, string> data = null;
            if (item.CustomData != null)
            {
                foreach (string key in instanceKeys)
                {
                    string value;
                    if (!item.CustomData.TryGetValue(key, out value)) continue;
                    data = data ?? new Dictionary<string, string>();
                    data[key] = value;
                }
            }
            return new ItemInstance
            {
                ItemId = item.ItemId, ItemInstanceId = NewId(), ItemClass = item.ItemClass,
                CatalogVersion = catalog, DisplayName = item.DisplayName, CustomData = data
            };
        }

        internal static ItemInstance Copy(ItemInstance i)
        {
            return new ItemInstance
            {
                ItemId = i.ItemId, ItemInstanceId = i.ItemInstanceId, ItemClass = i.ItemClass, CatalogVersion = i.CatalogVersion,
                DisplayName = i.DisplayName, RemainingUses = i.RemainingUses,
                CustomData = i.CustomData == null ? null : new Dictionary<string, string>(i.CustomData)
            };
        }

        internal static UserDataRecord Copy(UserDataRecord r) { return new UserDataRecord { Value = r.Value, LastUpdated = r.LastUpdated }; }

        /// <summary>The items of a catalog as the client API gives them (CustomData as a JSON string); an
        /// unknown catalog has none.</summary>
        internal static List<CatalogItem> Catalog(string catalog)
        {
            List<TitleItem> items;
            if (catalog == null || !Data.catalogs.TryGetValue(catalog, out items)) return new List<CatalogItem>();
            return items.Select(t => new CatalogItem
            {
                ItemId = t.ItemId, ItemClass = t.ItemClass, CatalogVersion = catalog, DisplayName = t.DisplayName,
                CustomData = t.CustomData == null ? null : JsonConvert.SerializeObject(t.CustomData),
                VirtualCurrencyPrices = t.VirtualCurrencyPrices == null ? new Dictionary<string, uint>() : new Dictionary<string, uint>(t.VirtualCurrencyPrices),
                Container = t.Container == null ? null : new CatalogItemContainerInfo
                {
                    ResultTableContents = new List<string>(t.Container.ResultTableContents ?? new List<string>())
                }
            }).ToList();
        }

        /// <summary>A random result table of a catalog, or null.</summary>
        internal static RandomResultTableListing Table(string catalog, string tableId)
        {
            List<TitleTable> tables;
            if (catalog == null || !Data.randomResultTables.TryGetValue(catalog, out tables)) return null;
            TitleTable table = tables.FirstOrDefault(t => t.TableId == tableId);
            if (table == null) return null;
            return new RandomResultTableListing
            {
                Nodes = (table.Nodes ?? new List<ResultTableNode>())
                    .Select(n => new ResultTableNode { ResultItem = n.ResultItem, Weight = n.Weight }).ToList()
            };
        }
    }
}
