/// <summary>
/// Holds compile-time flags for encrypting game and config data and for AssetBundle use, plus a
/// version string.
/// </summary>
public class GlobalConfig
{
    //是否加密游戏数据：默认值false
    public const bool IsEncryptData = false;
    //是否加密配置数据：默认值false
    public const bool IsEncryptConfig = false;
    //是否使用AssetBundle格式
    public const bool IsUseAssetbundle = false;

    public const string CodeVersion = "0.1";
}
