/*
 * Starts the game. Start initialises DataManager, then initialises ResourcesManager and passes it
 * CreateScene as a callback. CreateScene builds the UI root as active and the battle root as
 * inactive. It then reads GlobalManager.Instance and discards the value.
 */
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameStart : MonoBehaviour
{
    public static class Consts
    {
        public const string UIRoot = "UIRoot";
        public const string BattleRoot = "BattleRoot";
        public const string BuildingRoot = "BuildingRoot";
        
        public const string Suffix = ".prefab";
    }

    private float time = 0;

    void Start()
    {
        // 初始化，加载配表
        Singleton<DataManager>.Instance.Init();
        // 初始化所有资源
        Singleton<ResourcesManager>.Instance.Init(CreateScene);
    }
    private void CreateScene(bool bb)
    {
        //初始化场景
        CreateGO(Consts.UIRoot, true);
        CreateGO(Consts.BattleRoot);
        _ = GlobalManager.Instance;
    }
    private GameObject CreateGO(string Name, bool active = false)
    {
        // The prefab key is the root name plus the suffix, for example UIRoot.prefab. The instance
        // is renamed to the bare root name.
        GameObject go = Singleton<ResourcesManager>.Instance.GetInstance(Name + Consts.Suffix) as GameObject;
        go.name = Name;
        go.SetActive(active);
        return go;
    }
}
