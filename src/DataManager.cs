/*
 * Maps a logical name to a JSON file path and reads or writes that file through a JSON serialize
 * service. Game data sits under the streaming assets' GameData folder. User data goes in a
 * per-slot folder, named Archive plus the slot index, under the persistent data path. Load returns
 * default for a missing file, Save creates the folder first, and the listing helpers fill the
 * caller's list with sorted names.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Reads and writes the game's JSON data: game data under the streaming assets' GameData folder,
/// user data per save slot under the persistent data path's Archive folders.
/// </summary>
public class DataManager : Singleton<DataManager>
{
    private const string Suffix = ".json";
    private ISerializeService mSerializeService = new JsonSerializeService();

    public void Init()
    {
        mSerializeService = new JsonSerializeService();
    }

    public string GetPath(string path, DataType dataType, int index = -1)
    {
        if (dataType == DataType.User)
        {
            // The index is appended to the folder name, so slot 2 and "Clinic" give
            // persistentDataPath/Archive2/Clinic, while the default -1 gives Archive-1.
            return Path.Combine(Application.persistentDataPath, "Archive" + index, path);
        }
        // Game data paths ignore the index.
        return Path.Combine(Application.streamingAssetsPath, "GameData", path);
    }

    /// <summary>
    /// A missing file loads as null.
    /// </summary>
    public T Load<T>(string path, DataType dataType, int index = -1)
    {
        var file = GetPath(path, dataType, index) + Suffix;
        if (!File.Exists(file))
        {
            return default(T);
        }
        return mSerializeService.Deserialize<T>(File.ReadAllText(file));
    }

    public void Save<T>(string path, T data, DataType dataType, int index = -1)
    {
        var file = GetPath(path, dataType, index) + Suffix;
        // Creating the directory first lets the first save to a new slot succeed, and
        // CreateDirectory does nothing when the directory already exists.
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, mSerializeService.Serialize(data));
    }

    public void GetAllDirName(ref List<string> list, string path, DataType dataType = DataType.Game, int index = -1)
    {
        // Clearing first means a missing directory leaves the list empty instead of holding
        // earlier names.
        list.Clear();
        var dir = GetPath(path, dataType, index);
        if (!Directory.Exists(dir))
        {
            return;
        }
        foreach (var sub in Directory.GetDirectories(dir))
        {
            list.Add(Path.GetFileName(sub));
        }
        list.Sort();
    }

    public void GetAllFileName(ref List<string> list, string path, DataType dataType = DataType.Game, int index = -1)
    {
        list.Clear();
        var dir = GetPath(path, dataType, index);
        if (!Directory.Exists(dir))
        {
            return;
        }
        // Only .json files are listed, stored without the extension, so each name can be passed
        // straight back to Load.
        foreach (var file in Directory.GetFiles(dir, "*" + Suffix))
        {
            list.Add(Path.GetFileNameWithoutExtension(file));
        }
        list.Sort();
    }

    public void DeleteDir(string path, DataType dataType, int index = -1)
    {
        var dir = GetPath(path, dataType, index);
        if (Directory.Exists(dir))
        {
            // The recursive flag deletes everything under the folder, including subfolders.
            Directory.Delete(dir, true);
        }
    }

    public void DeleteData(string path, DataType dataType, int index = -1)
    {
        var file = GetPath(path, dataType, index) + Suffix;
        if (File.Exists(file))
        {
            File.Delete(file);
        }
    }
}
