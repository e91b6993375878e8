using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Opens a detail panel with its arguments while the pointer is over the object.
/// </summary>
public class ToolTip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private PanelEnum mPanelEnum;
    private object[] mArgs;

    public void Init(PanelEnum panelEnum, params object[] args)
    {
        mPanelEnum = panelEnum;
        mArgs = args;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (mArgs != null)
        {
            SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(mPanelEnum, mArgs);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        SingletonMonoBehaviour<UIManager>.Instance.CloseUnique(mPanelEnum);
    }

}
