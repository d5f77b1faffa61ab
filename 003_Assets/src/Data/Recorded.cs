using Newtonsoft.Json;
using UnityEngine;

namespace Data
{
    /// <summary>
    /// An item of the game data whose progress (its record) is kept in PlayerPrefs, as JSON, under the
    /// item's key (from the data file) and the data set's postfix.
    /// </summary>
    public abstract class Recorded<R> where R : new()
    {
        public string key;
        public R record = new R();

        string PrefsKey
        {
            get
            {
                string postfix = DataContainer<Data.Root>.GetPostfix();
                return string.IsNullOrEmpty(postfix) ? key : key + "_" + postfix;
            }
        }

        public void SaveContext()
        {
            PriveLio.Diagnostics.Debugger.Assert(key != null, "SaveContext: the item has no key");
            PlayerPrefs.SetString(PrefsKey, JsonConvert.SerializeObject(record));
        }

        internal void LoadContext()
        {
            record = new R();
            string json = key == null ? string.Empty : PlayerPrefs.GetString(PrefsKey, string.Empty);
            if (json.Length > 0)
            {
                JsonConvert.PopulateObject(json, record);
            }
        }
    }
}
