using System;
using System.Collections.Generic;
using UnityEngine;
using PriveLio.Diagnostics;

/// <summary>
/// One kind of item in the Wallet (hints, purchases) and how many there are.
/// </summary>
public class InventoryItem
{
    public string id;
    public int count;

    public InventoryItem(string id, int count)
    {
        this.id = id;
        this.count = count;
    }
}

namespace PriveLio
{
    /// <summary>
    /// The player's items (the hint economy and what was bought), kept in PlayerPrefs:
    /// changes hold at once, Save() writes them out.
    /// </summary>
    public static class Wallet
    {
        const string KEY = "WALLET";

        /// <summary>The item that changed and by how much.</summary>
        public static event Action<InventoryItem, int> itemChangedCallback;

        public static int GetItemCount(string id)
        {
            int count;
            return Load().TryGetValue(id, out count) ? count : 0;
        }

        public static void Gain(string id, int count, string reason)
        {
            Debugger.Assert(!string.IsNullOrEmpty(id), "Wallet.Gain id");
            Debugger.Assert(count >= 0, "Wallet.Gain count >= 0 : " + id + " " + count);

            if (count > 0)
                Change(id, count);
        }

        public static bool Use(string id, int count)
        {
            Debugger.Assert(count >= 0, "Wallet.Use count >= 0 : " + id + " " + count);

            if (count <= 0 || GetItemCount(id) < count)
                return false;

            Change(id, -count);
            return true;
        }

        public static void Save()
        {
            PlayerPrefs.Save();
        }

        internal static List<InventoryItem> GetItems()
        {
            List<InventoryItem> list = new List<InventoryItem>();
            foreach (KeyValuePair<string, int> pair in Load())
                list.Add(new InventoryItem(pair.Key, pair.Value));
            return list;
        }

        static void Change(string id, int amount)
        {
            Dictionary<string, int> items = Load();
            int count;
            items.TryGetValue(id, out count);
            items[id] = count + amount;

            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, int> pair in items)
                lines.Add(pair.Key + "=" + pair.Value);
            PlayerPrefs.SetString(KEY, string.Join("\n", lines.ToArray()));

            if (itemChangedCallback != null)
                itemChangedCallback(new InventoryItem(id, count + amount), amount);
        }

        static Dictionary<string, int> Load()
        {
            Dictionary<string, int> items = new Dictionary<string, int>();
            foreach (string line in PlayerPrefs.GetString(KEY, string.Empty).Split('\n'))
            {
                int at = line.LastIndexOf('=');
                int count;
                if (at > 0 && int.TryParse(line.Substring(at + 1), out count))
                    items[line.Substring(0, at)] = count;
            }
            return items;
        }
    }
}
