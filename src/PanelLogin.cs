/*
 * Login screen that leads to a new game, save loading or the editor, and shows the current global
 * state on a tab group. Init subscribes UpdateState to the GameDataLoaded event and UnInit removes
 * it, so the state tab follows data loads while the panel is set up.
 */
using UnityEngine;

public class PanelLogin:PanelBase
{
    private TabGroup mStateTabGroup;
    public override void Init(params object[] args)
    {
        mContainer["StartBtn"].SetButtonOnClick(OnStartBtnClick);
        mContainer["LoadBtn"].SetButtonOnClick(OnLoadBtnClock);
        mStateTabGroup=mContainer["StateRoot"].TabGroup;
        EventDispatcher.AddListener("GameDataLoaded", UpdateState);       
    }

    public override void UnInit()
    {
        EventDispatcher.RemoveListener("GameDataLoaded", UpdateState);
    }

    public override void Show(params object[] args)
    {
        mContainer["EditorBtn"].SetActive(false);
        UpdateState();
    }
    public override void Refresh(params object[] args)
    {
    }
    public override void Hide()
    {     
    }
    public void OnStartBtnClick()
    {
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.CreateSchool);
        // The start and editor paths close the login panel, but loading leaves it open under the
        // archive panel.
        SingletonMonoBehaviour<UIManager>.Instance.CloseUnique(PanelEnum.Login);
    }
    public void OnLoadBtnClock()
    {
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.Archieve,ArchieveType.Load);
    }
    public void OnEditorBtnClick()
    {
        SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.EditorMain);
        SingletonMonoBehaviour<UIManager>.Instance.CloseUnique(PanelEnum.Login);
    }
    public void UpdateState()
    {
        // The state's ToChinese() text is the key passed to Switch to pick the tab.
        mStateTabGroup.Switch(SingletonMonoBehaviour<GlobalManager>.Instance.mGlobalState.ToChinese());
    }
}
