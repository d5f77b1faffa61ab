using System;
using System.Collections.Generic;
using PriveLio;
using PriveLio.Diagnostics;

/// <summary>
/// The sync of progress with the signed-in player's record in the Firebase database (FirebaseDB).
/// Requests run one after another. A load merges the saved record into this device's data (what is
/// cleared, unlocked, received or bought on either side stays so; counts take the larger); a save writes
/// this device's data. Each answers SYNC_MESSAGE_COMPLETE or SYNC_MESSAGE_FAIL.
/// Tables: "purchase" (wallet items but hints), "hint", "quest", "package_&lt;key&gt;" (one per package).
/// </summary>
public class DataSync : SingletonMonoBehaviour<DataSync>
{
    const string HINT = "hint";

    /// <summary>The Facebook id that the player signed in with.</summary>
    public static string preserveFBID;

    class Request
    {
        public SYNC_KIND kind;
        public object data;
        public Action<SYNC_MESSAGE> callback;
    }

    readonly Queue<Request> requests = new Queue<Request>();
    bool isBusy;

    protected override void Awake()
    {
        base.Awake();
        SingletonMonoBehaviour<MainThreadKeeper>.Instance.Initialize();
    }

    public void RequestMessage(SYNC_KIND kind, object data, Action<SYNC_MESSAGE> callback)
    {
        requests.Enqueue(new Request { kind = kind, data = data, callback = callback });

        if (!isBusy)
            RunNext();
    }

    void RunNext()
    {
        if (requests.Count == 0)
        {
            isBusy = false;
            return;
        }

        isBusy = true;
        Request request = requests.Dequeue();

        Run(request, success =>
        {
            if (request.callback != null)
                request.callback(success ? SYNC_MESSAGE.SYNC_MESSAGE_COMPLETE : SYNC_MESSAGE.SYNC_MESSAGE_FAIL);

            RunNext();
        });
    }

    void Run(Request request, Action<bool> done)
    {
        if (FirebaseDB.reference == null || SingletonMonoBehaviour<FirebaseSync>.Instance.user == null)
        {
            done(false);
            return;
        }

        Data.Package[] packages = DataContainer<Data.Root>.Data.packages;
        if (request.kind == SYNC_KIND.SYNC_LOAD_PACKAGE || request.kind == SYNC_KIND.SYNC_SAVE_PACKAGE)
        {
            Debugger.Assert(request.data is Data.Package, "DataSync " + request.kind + " needs a package");
            packages = new Data.Package[] { request.data as Data.Package };
        }

        switch (request.kind)
        {
            case SYNC_KIND.SYNC_LOAD_PURCHASE:
                Load("purchase", MergeItems, done);
                break;
            case SYNC_KIND.SYNC_SAVE_PURCHASE:
                Save("purchase", ItemFields(false), done);
                break;
            case SYNC_KIND.SYNC_LOAD_HINTCOUNT:
                Load(HINT, MergeItems, done);
                break;
            case SYNC_KIND.SYNC_SAVE_HINTCOUNT:
                Save(HINT, ItemFields(true), done);
                break;
            case SYNC_KIND.SYNC_LOAD_QUESTALL:
                Load("quest", MergeQuests, done);
                break;
            case SYNC_KIND.SYNC_SAVE_QUESTALL:
                Save("quest", QuestFields(), done);
                break;
            case SYNC_KIND.SYNC_LOAD_PACKAGE:
            case SYNC_KIND.SYNC_LOAD_PACKAGEALL:
                Each(packages, 0, true, (package, next) => Load(PackageTable(package), fields => MergePackage(package, fields), next), done);
                break;
            case SYNC_KIND.SYNC_SAVE_PACKAGE:
            case SYNC_KIND.SYNC_SAVE_PACKAGEALL:
                Each(packages, 0, true, (package, next) => Save(PackageTable(package), PackageFields(package), next), done);
                break;
        }
    }

    #region FirebaseDB

    // FirebaseDB answers from its tasks; the merge and the next request run on the main thread.
    static void Load(string table, Action<Dictionary<string, string>> merge, Action<bool> done)
    {
        FirebaseDB.List(table, (fields, success) => MainThreadKeeper.AddQueue(() =>
        {
            if (success && fields != null)
                merge(fields);

            done(success);
        }));
    }

    static void Save(string table, Dictionary<string, string> fields, Action<bool> done)
    {
        FirebaseDB.Save(table, fields, success => MainThreadKeeper.AddQueue(() => done(success)));
    }

    static void Each(Data.Package[] packages, int index, bool success, Action<Data.Package, Action<bool>> step, Action<bool> done)
    {
        if (index >= packages.Length || packages[index] == null)
        {
            done(success && index >= packages.Length);
            return;
        }

        step(packages[index], result => Each(packages, index + 1, success && result, step, done));
    }

    // Database keys may not hold '.' or '/' (ids such as "com.privelio.x").
    static string ToKey(string name)
    {
        return name.Replace('.', ',').Replace('/', '|');
    }

    static string FromKey(string key)
    {
        return key.Replace(',', '.').Replace('|', '/');
    }

    static string Flags(bool a, bool b)
    {
        return (a ? "1" : "0") + (b ? "1" : "0");
    }

    #endregion

    #region Wallet

    static Dictionary<string, string> ItemFields(bool isHint)
    {
        Dictionary<string, string> fields = new Dictionary<string, string>();
        foreach (InventoryItem item in Wallet.GetItems())
        {
            if ((item.id == HINT) == isHint)
                fields[ToKey(item.id)] = item.count.ToString();
        }
        return fields;
    }

    static void MergeItems(Dictionary<string, string> fields)
    {
        bool isChanged = false;
        foreach (KeyValuePair<string, string> field in fields)
        {
            int count;
            string id = FromKey(field.Key);
            if (int.TryParse(field.Value, out count) && count > Wallet.GetItemCount(id))
            {
                Wallet.Gain(id, count - Wallet.GetItemCount(id), "sync");
                isChanged = true;
            }
        }

        if (isChanged)
            Wallet.Save();
    }

    #endregion

    #region Quests

    static Dictionary<string, string> QuestFields()
    {
        Dictionary<string, string> fields = new Dictionary<string, string>();
        foreach (Data.Quest quest in DataContainer<Data.Root>.Data.quests)
        {
            if (quest.record.isClear || quest.record.isRecive)
                fields[ToKey(quest.key)] = Flags(quest.record.isClear, quest.record.isRecive);
        }
        return fields;
    }

    static void MergeQuests(Dictionary<string, string> fields)
    {
        foreach (Data.Quest quest in DataContainer<Data.Root>.Data.quests)
        {
            string flags;
            if (!fields.TryGetValue(ToKey(quest.key), out flags) || flags.Length != 2)
                continue;

            bool isClear = quest.record.isClear || flags[0] == '1';
            bool isRecive = quest.record.isRecive || flags[1] == '1';
            if (isClear == quest.record.isClear && isRecive == quest.record.isRecive)
                continue;

            quest.record.isClear = isClear;
            quest.record.isRecive = isRecive;
            quest.SaveContext();
        }
    }

    #endregion

    #region Packages

    static string PackageTable(Data.Package package)
    {
        return "package_" + ToKey(package.key);
    }

    // "package": cleared and locked; "L<n>": level n cleared and locked, for the levels played or opened.
    static Dictionary<string, string> PackageFields(Data.Package package)
    {
        Dictionary<string, string> fields = new Dictionary<string, string>();
        fields["package"] = Flags(package.record.isClear, package.record.isLocked);

        for (int i = 0; i < package.levels.Length; i++)
        {
            Data.Level level = package.levels[i];
            if (level.record.isClear || !level.record.locked)
                fields["L" + i] = Flags(level.record.isClear, level.record.locked);
        }
        return fields;
    }

    static void MergePackage(Data.Package package, Dictionary<string, string> fields)
    {
        string flags;
        if (fields.TryGetValue("package", out flags) && flags.Length == 2)
        {
            bool isClear = package.record.isClear || flags[0] == '1';
            bool isLocked = package.record.isLocked && flags[1] == '1';
            if (isClear != package.record.isClear || isLocked != package.record.isLocked)
            {
                package.record.isClear = isClear;
                package.record.isLocked = isLocked;
                package.SaveContext();
            }
        }

        for (int i = 0; i < package.levels.Length; i++)
        {
            Data.Level level = package.levels[i];
            if (!fields.TryGetValue("L" + i, out flags) || flags.Length != 2)
                continue;

            bool isClear = level.record.isClear || flags[0] == '1';
            bool locked = level.record.locked && flags[1] == '1';
            if (isClear == level.record.isClear && locked == level.record.locked)
                continue;

            level.record.isClear = isClear;
            level.record.locked = locked;
            level.SaveContext();
        }
    }

    #endregion
}
