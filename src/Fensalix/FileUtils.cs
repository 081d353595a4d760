using System.IO;
using UnityEngine;

// Files in the game's own folder (Application.persistentDataPath). Names are joined to
// getInternalPath(), which ends with a separator.
public class FileUtils
{
    static FileUtils instance;

    public static FileUtils Instance
    {
        get { return instance ?? (instance = new FileUtils()); }
    }

    public string getInternalPath()
    {
        return Application.persistentDataPath + "/";
    }

    public bool isFileExist(string path)
    {
        return File.Exists(path);
    }

    public byte[] getFileData(string path)
    {
        return File.ReadAllBytes(path);
    }

    public void createDirectory(string name)
    {
        Directory.CreateDirectory(getInternalPath() + name);
    }

    public void writeBytes(byte[] data, string name, string ext)
    {
        File.WriteAllBytes(getInternalPath() + name + ext, data);
    }

    public void writeTextFile(string content, string name, string ext)
    {
        File.WriteAllText(getInternalPath() + name + ext, content);
    }

    // The empty string when there is no such file.
    public string loadTextFile(string name, string ext)
    {
        string path = getInternalPath() + name + ext;
        return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
    }

    public void deleteFile(string directory, string file)
    {
        File.Delete(Path.Combine(getInternalPath() + directory, file));
    }
}
