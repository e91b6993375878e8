using System.IO;

/// <summary>
/// Writes text files for the editors' exports.
/// </summary>
public static class FileUtil
{
    public static void WriteFileText(string path, string text, bool append)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        if (append)
        {
            File.AppendAllText(path, text);
        }
        else
        {
            File.WriteAllText(path, text);
        }
    }
}
