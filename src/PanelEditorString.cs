/*
 * A dialog for editing one string: Show takes the initial text in args[0] and an Action<string> in
 * args[1]. OK passes the field's text unchanged to the callback, if one is set, and closes the
 * panel, while Close only closes. Hide clears the callback.
 */
using System;

public class PanelEditorString : PanelBase
{
	/// <summary>
	/// 修改文件的回调
	/// </summary>
	Action<string> mCallback;

	/// <summary>
	/// 值
	/// </summary>
	string mValue;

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
		if (mCallback != null)
		{
			mValue = mContainer["ValueInputField"].InputField.text;
			mCallback(mValue);
		}
		SingletonMonoBehaviour<UIManager>.Instance.Close(this);
	}

	public void OnCloseBtnClick()
	{
		SingletonMonoBehaviour<UIManager>.Instance.Close(this);
	}

	public override void Show(params object[] args)
	{
		mValue = (string)args[0];
		mCallback = (Action<string>)args[1];
		mContainer["ValueInputField"].InputField.text = mValue;
	}

	public override void Refresh(params object[] args)
	{

	}

	public override void Hide()
	{
		mCallback = null;
	}
}
