using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Highlight masker over one area; a click runs the callback and removes the masker.
/// </summary>
public class Masker : MonoBehaviour, IPointerClickHandler
{
    public Action mCallback;

    public void OnPointerClick(PointerEventData eventData)
    {
        var callback = mCallback;
        mCallback = null;
        SingletonMonoBehaviour<UIManager>.Instance.RemoveMasker();
        callback?.Invoke();
    }
}
