/*
 * Edits a single boolean: Show sets the toggle from args[0] and keeps args[1] as the callback, OK
 * passes the toggle's state to that callback, and both buttons close the panel by its unique
 * PanelEnum entry.
 */
using System;

public class PanelEditorBoolean : PanelBase
{
    private Action<bool> mCallback;
    private bool mValue;
    public override void Init(params object[] args)
    {
        mContainer["OKBtn"].SetButtonOnClick(OnOKBtnClick);
        mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtnClick);
    }
    public override void UnInit()
    {

    }
    public void OnOKBtnClick()
    {
        // With no callback, the toggle's state is not read and OK only closes the panel.
        if (mCallback != null)
        {
            mValue = mContainer["Toggle"].Toggle.isOn;
            mCallback(mValue);
        }
        SingletonMonoBehaviour<UIManager>.Instance.CloseUnique(PanelEnum.EditorBoolean);
    }
    public void OnCloseBtnClick()
    {
        SingletonMonoBehaviour<UIManager>.Instance.CloseUnique(PanelEnum.EditorBoolean);
    }
    public override void Show(params object[] args)
    {
        mValue = (bool)args[0];
        mCallback = (Action<bool>)args[1];
        mContainer["Toggle"].Toggle.isOn = mValue;
    }
    public override void Refresh(params object[] args)
    {

    }
    public override void Hide()
    {
        mCallback = null;
    }
}
