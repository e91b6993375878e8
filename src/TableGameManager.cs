using MeridianGame;
using UnityEngine;

/// <summary>
/// Opens and closes the table games: each game's view is loaded, and its ITableGame steps run.
/// </summary>
public static class TableGameManager
{
    private const string DrunkGamePrefab = "DrunkGame.prefab";
    private const string MeridianGamePrefab = "MeridianGame.prefab";

    private static GameObject mDrunkGame;
    private static GameObject mMeridianGame;

    /// <summary>
    /// The drinking game's map clears, resets and starts itself when its view comes alive.
    /// </summary>
    public static void OpenDrunkGame()
    {
        mDrunkGame = Singleton<ResourcesManager>.Instance.GetInstance(DrunkGamePrefab);
    }

    public static void CloseDrunkGame()
    {
        SingletonMonoBehaviour<DrunkGameMap>.Instance.EndGame();
        Singleton<ResourcesManager>.Instance.ReleaseInstance(mDrunkGame);
        mDrunkGame = null;
    }

    public static void OpenMeridianGame()
    {
        if (mMeridianGame == null)
        {
            mMeridianGame = Singleton<ResourcesManager>.Instance.GetInstance(MeridianGamePrefab);
        }
        var map = SingletonMonoBehaviour<MeridianMap>.Instance;
        map.ClearGame();
        map.ResetGame();
        map.StartGame();
    }

    /// <summary>
    /// The stealth game's own scene is not part of this source; its screen opens where the game has one.
    /// </summary>
    public static void OpenStealthGame()
    {
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.StealthUI);
    }

    public static void StartStealthGame(bool isRestart)
    {
    }
}
