using System;
using UnityEngine;

/// <summary>
/// Loads views from Resources and hands out their instances.
/// </summary>
public class ResourcesManager : Singleton<ResourcesManager>
{
    public void Init(Action<bool> onFinish)
    {
        onFinish?.Invoke(true);
    }

    /// <summary>
    /// A new instance of the named view, or null when there is none (the fallback is tried first).
    /// </summary>
    public GameObject GetInstance(string name, string fallback = null)
    {
        var prefab = GetPrefab<GameObject>(name, fallback);
        return prefab == null ? null : UnityEngine.Object.Instantiate(prefab);
    }

    public T GetPrefab<T>(string name, string fallback = null) where T : UnityEngine.Object
    {
        var asset = Resources.Load<T>(name);
        if (asset == null && !string.IsNullOrEmpty(fallback))
        {
            asset = Resources.Load<T>(fallback);
        }
        return asset;
    }

    public void ReleaseInstance(GameObject go, float delay = 0)
    {
        UnityEngine.Object.Destroy(go, delay);
    }
}
