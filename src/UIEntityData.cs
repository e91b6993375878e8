/*
 * Forwards left-button clicks on this UI object to the mOnPointerClick callback and ignores other
 * buttons.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIEntityData : MonoBehaviour, IPointerClickHandler
{
    public delegate void VoidDelegate(GameObject go, PointerEventData eventData);

    public VoidDelegate mOnPointerClick;
    public string EntityID;

    public void OnPointerClick(PointerEventData eventData)
    {
        // The callback is invoked without a null check, so it must be assigned before any left
        // click.
        if (eventData.button == PointerEventData.InputButton.Left)
            mOnPointerClick(this.gameObject, eventData);
    }
}
