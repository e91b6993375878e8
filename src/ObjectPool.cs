/*
 * Pools copies of one template: Get pops a released transform or instantiates a new one, and
 * Release deactivates it and stacks it for reuse. Init must run before the first Get on an empty
 * pool.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Copies of one template transform, reused once released.
/// </summary>
public class ObjectPool : MonoBehaviour
{
    private Transform mTemplate;
    private readonly Stack<Transform> mPool = new Stack<Transform>();

    public void Init(Transform template)
    {
        mTemplate = template;
    }

    public Transform Get(bool active)
    {
        var t = mPool.Count > 0 ? mPool.Pop() : Instantiate(mTemplate.gameObject).transform;
        t.gameObject.SetActive(active);
        return t;
    }

    public void Release(Transform t)
    {
        t.gameObject.SetActive(false);
        mPool.Push(t);
    }
}
