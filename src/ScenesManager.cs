/*
 * Loads Unity scenes by name, either at once or asynchronously with a callback. Only one
 * asynchronous load is tracked: starting another stops the previous coroutine before its callback
 * can run. The coroutines run on ScriptThread's instance, not on this component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using System;

public class ScenesManager : SingletonMonoBehaviour<ScenesManager>
{
    Dictionary<string, Scene> m_scenes;
    Scene m_curScene;
    Coroutine m_loadCoroutine;
    public override void Init(){

	}

    /// <summary>
    /// Synchronous load through Unity's SceneManager, replacing the loaded scenes.
    /// </summary>
    public void LoadScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }

    /// <summary>
    /// The coroutine handle is kept so that a newer request cancels an unfinished one, and OnLoaded
    /// of the cancelled load is never called.
    /// </summary>
    public void LoadSceneAsync(string sceneName,Action OnLoaded)
    {
        Debug.Log("[ScenesManager]-->loadasync-->" + sceneName);
        if (m_loadCoroutine != null)
        {
            ScriptThread.Instance.StopCoroutine(m_loadCoroutine);
        }
        m_loadCoroutine = ScriptThread.Instance.StartCoroutine(LoadSceneImp(sceneName, OnLoaded));
    }


    /// <summary>
    /// LoadSceneMode.Single unloads the current scenes once the new one has loaded.
    /// </summary>
    IEnumerator LoadSceneImp(string sceneName, Action OnLoaded)
    {
        Debug.Log("[ScenesManager]" + sceneName + "-->LoadSceneImp-->Action");

        yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);
        Debug.Log("[ScenesManager]" + sceneName + "-->Loaded");
        // Cleared before the callback, so a load started from inside OnLoaded can be stopped by a
        // later call.
        m_loadCoroutine = null;
        if (OnLoaded != null)
        {
            OnLoaded();
        }
    }
}
