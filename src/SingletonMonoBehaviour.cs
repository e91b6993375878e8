/*
 * Provides a per-type Unity component singleton. Instance returns the cached component; if there
 * is none, it searches the scene, and if that fails it creates a persistent GameObject carrying
 * one. Awake registers the first component as the instance, and OnDestroy clears the slot only for
 * that registered component.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour
    where T : MonoBehaviour
{
    protected static T m_Instance;

    public static T Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType<T>();
                if (m_Instance == null)
                {
                    var go = new GameObject(typeof(T).Name);
                    m_Instance = go.AddComponent<T>();
                    // AddComponent has already run Awake, which registered this component and ran
                    // PreInit. The delayed Invoke then finds m_IsInit set and returns.
                    m_Instance.Invoke("PreInit", 0);
                    DontDestroyOnLoad(go);
                }
            }
            return m_Instance;
        }
    }

    protected virtual void Awake()
    {
        try
        {
            if (m_Instance == null)
            {
                // 这种写法会自动在 Awake 的时候单例自己。
                m_Instance = (T)(object)this;
                PreInit();
            }
        }
        catch (System.Exception e)
        { LogUtil.LogError(e.ToString()); }
    }

    private void OnDestroy()
    {
        if (m_Instance == this)
        {
            m_Instance = null;
        }
    }

    public static bool HasInstance()
    {
        return m_Instance != null;
    }

    /// <summary>
    /// Per-component flag that lets PreInit's body run at most once, even when both Awake and
    /// Invoke reach it.
    /// </summary>
    bool m_IsInit;

    private void PreInit()
    {
        if (m_IsInit)
        {
            return;
        }
        m_IsInit = true;
        // only execute once
    }

    public virtual void Init()
    { }
}
