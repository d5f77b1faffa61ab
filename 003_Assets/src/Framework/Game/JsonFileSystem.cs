using System.IO;

/// <summary>
/// The level editor's package files: the text that EditGenerator writes to Assets/Data/text/&lt;name&gt;.txt
/// (relative to the working folder).
/// </summary>
public static class JsonFileSystem
{
    const string FOLDER = "Assets/Data/text/";

    public static string Read(string name)
    {
        string path = FOLDER + name + ".txt";
        if (!File.Exists(path))
            throw new FileNotFoundException("JsonFileSystem.Read: no file " + path, path);

        return File.ReadAllText(path);
    }
}
