using System;
using System.IO;
using System.Reflection;

/// <summary>
/// The game data T, read with DataBuilder from the data file embedded from 003_Assets/Data ("T_postfix.bytes"
/// for the data set named by the postfix, else "T.bytes"), with each item's saved record laid over it.
/// </summary>
public class DataContainer<T> where T : class
{
    static T data;
    static string postfix = string.Empty;

    public static T Data
    {
        get
        {
            if (data == null)
            {
                Reload();
            }
            return data;
        }
    }

    public static void SetPostfix(string value)
    {
        postfix = value ?? string.Empty;
    }

    public static string GetPostfix()
    {
        return postfix;
    }

    public static void Reload()
    {
        Assembly assembly = typeof(DataContainer<T>).Assembly;
        string[] names = assembly.GetManifestResourceNames();
        string name = Array.Find(names, n => n.EndsWith("." + typeof(T).Name + "_" + postfix + ".bytes"))
            ?? Array.Find(names, n => n.EndsWith("." + typeof(T).Name + ".bytes"));
        PriveLio.Diagnostics.Debugger.Assert(name != null, "DataContainer: no data file for " + typeof(T).Name);

        using (Stream stream = assembly.GetManifestResourceStream(name))
        {
            data = (T)new DataBuilder().Deserialize(stream, null, typeof(T));
        }
        (data as global::Data.Root)?.LoadContext();
    }
}
