/// <summary>
/// 游戏资源服务
/// </summary>
public class GameResourcesService
{
    /// <summary>
    /// 初始化游戏资源
    /// </summary>
    public void InitGameResources()
    {
        for (int i = 0; i < 7; i++)
        {

        }
    }
}
