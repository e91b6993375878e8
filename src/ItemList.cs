using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rows made from the first child (the template, kept hidden); cleared rows are kept for reuse.
/// With an item callback, SetDynamicTotalCount makes that many rows and fills each through it.
/// </summary>
public class ItemList : MonoBehaviour
{
    private Transform mTemplate;
    private Action<Transform, int> mInitItem;
    private readonly List<Transform> mItems = new List<Transform>();
    private readonly Stack<Transform> mPool = new Stack<Transform>();

    /// <summary>
    /// Called once with the template row at Init, so that every row copied from it shares the setup.
    /// </summary>
    public UnityEngine.Events.UnityEvent<Transform> onTemplateInit = new UnityEngine.Events.UnityEvent<Transform>();

    public int Count => mItems.Count;

    /// <summary>
    /// The template row, also before Init.
    /// </summary>
    public Transform m_template => mTemplate != null ? mTemplate : transform.GetChild(0);

    public void Init(Action<Transform, int> initItem = null)
    {
        mInitItem = initItem;
        if (mTemplate == null)
        {
            mTemplate = transform.GetChild(0);
            mTemplate.gameObject.SetActive(false);
            onTemplateInit.Invoke(mTemplate);
        }
    }

    /// <summary>
    /// A new row at index (-1: at the end).
    /// </summary>
    public Transform InstantiateItem(int index = -1, bool active = true)
    {
        Transform item;
        if (mPool.Count > 0)
        {
            item = mPool.Pop();
        }
        else
        {
            item = Instantiate(mTemplate.gameObject).transform;
            item.name = mTemplate.name;
        }
        item.SetParent(transform, false);
        if (index < 0 || index >= mItems.Count)
        {
            item.SetAsLastSibling();
            mItems.Add(item);
        }
        else
        {
            item.SetSiblingIndex(mItems[index].GetSiblingIndex());
            mItems.Insert(index, item);
        }
        item.gameObject.SetActive(active);
        return item;
    }

    public Transform GetItem(int index)
    {
        return index >= 0 && index < mItems.Count ? mItems[index] : null;
    }

    /// <summary>
    /// Removes the row and returns where it was.
    /// </summary>
    public int RemoveItem(Transform item)
    {
        int index = FindItem(item);
        RemoveAt(index);
        return index;
    }

    public int FindItem(Transform item)
    {
        return mItems.IndexOf(item);
    }

    public void RemoveDynamicItem(int index)
    {
        RemoveAt(index);
    }

    public void RemoveAt(int index)
    {
        if (index < 0 || index >= mItems.Count)
        {
            return;
        }
        var item = mItems[index];
        mItems.RemoveAt(index);
        item.gameObject.SetActive(false);
        mPool.Push(item);
    }

    /// <summary>
    /// Removes every row; destroy drops them instead of keeping them for reuse.
    /// </summary>
    public void Clear(bool destroy = false)
    {
        for (int i = mItems.Count - 1; i >= 0; i--)
        {
            if (destroy)
            {
                Destroy(mItems[i].gameObject);
                mItems.RemoveAt(i);
            }
            else
            {
                RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Makes count rows and fills each through the item callback.
    /// </summary>
    public void SetDynamicTotalCount(int count)
    {
        Clear();
        for (int i = 0; i < count; i++)
        {
            var item = InstantiateItem();
            mInitItem?.Invoke(item, i);
        }
    }

    /// <summary>
    /// Scrolls the parent ScrollRect so that the row at index is in view.
    /// </summary>
    public void LookatByIdx(int index)
    {
        var scrollRect = GetComponentInParent<UnityEngine.UI.ScrollRect>();
        if (scrollRect != null && mItems.Count > 1)
        {
            scrollRect.verticalNormalizedPosition = 1f - (float)index / (mItems.Count - 1);
        }
    }
}
