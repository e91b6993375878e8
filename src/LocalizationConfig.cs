/// <summary>
/// A language (Name, and File: the file name of its texts, joined to each text folder), or, in
/// TypeFileConfigList, a text kind's folder: Path is a format string whose {0} is the config key
/// and which ends with a separator.
/// </summary>
public class LocalizationConfig
{
    public string Name;
    public string File;
    public string Path;
}
