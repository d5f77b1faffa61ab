// Stand-in for Firebase Realtime Database (Firebase.Database): a small working store on this machine. The
// tree's nodes two levels down (e.g. data/<user id>) are each one JSON file, <folder>/data/<user id>.json;
// the folder is the setting BHP_FIREBASE_DIR, else "Firebase" beside the PlayerPrefs file. Writes really
// save and reads really load; a null value removes the node.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Firebase.Database
{
    public class FirebaseDatabase
    {
        public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase();

        public DatabaseReference RootReference
        {
            get { return new DatabaseReference(new string[0]); }
        }
    }

    public class Query
    {
        protected readonly string[] path;

        internal Query(string[] path)
        {
            this.path = path;
        }

        public FirebaseTask<DataSnapshot> GetValueAsync()
        {
            return FirebaseTask<DataSnapshot>.Run(() =>
            {
                JToken node = Load(FileOf(path));
                foreach (string key in path.Skip(2))
                {
                    node = node is JObject ? node[key] : null;
                }
                return new DataSnapshot(node);
            });
        }

        #region The files
        protected static string FileOf(string[] path)
        {
            if (path.Length < 2)
            {
                throw new NotSupportedException("The local store keeps nodes two levels down from the root and below.");
            }
            string folder = Environment.GetEnvironmentVariable("BHP_FIREBASE_DIR");
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.Combine(Application.persistentDataPath, "Firebase");
            }
            return Path.Combine(folder, path[0], path[1] + ".json");
        }

        protected static JToken Load(string file)
        {
            return File.Exists(file) ? JToken.Parse(File.ReadAllText(file)) : null;
        }
        #endregion
    }

    public class DatabaseReference : Query
    {
        internal DatabaseReference(string[] path) : base(path)
        {
        }

        public DatabaseReference Child(string pathString)
        {
            return new DatabaseReference(path.Concat(pathString.Split('/', StringSplitOptions.RemoveEmptyEntries)).ToArray());
        }

        public FirebaseTask SetRawJsonValueAsync(string jsonValue)
        {
            return FirebaseTask.Run(() =>
            {
                JToken value = jsonValue == null ? null : JToken.Parse(jsonValue);
                if (value != null && value.Type == JTokenType.Null)
                {
                    value = null;
                }
                string file = FileOf(path);
                JToken root = value;
                if (path.Length > 2)
                {
                    root = Load(file) as JObject ?? new JObject();
                    JObject node = (JObject)root;
                    foreach (string key in path.Skip(2).Take(path.Length - 3))
                    {
                        if (!(node[key] is JObject next))
                        {
                            node[key] = next = new JObject();
                        }
                        node = next;
                    }
                    if (value == null)
                    {
                        node.Remove(path[path.Length - 1]);
                    }
                    else
                    {
                        node[path[path.Length - 1]] = value;
                    }
                }
                if (root == null)
                {
                    File.Delete(file);
                    return;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file + ".tmp", root.ToString(Formatting.Indented));
                File.Move(file + ".tmp", file, true);
            });
        }
    }

    public class DataSnapshot
    {
        readonly JToken value;

        internal DataSnapshot(JToken value)
        {
            this.value = value;
        }

        public bool Exists
        {
            get { return value != null && value.Type != JTokenType.Null; }
        }

        public string GetRawJsonValue()
        {
            return Exists ? value.ToString(Formatting.None) : null;
        }
    }
}
