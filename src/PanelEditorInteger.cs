/*
 * A dialog for editing one integer: Show takes the starting value and an Action<int> callback and
 * fills the input field, and OK parses the field and hands the number to the callback before
 * closing. Close skips the callback, and Hide drops it, so each showing needs its own.
 */
using System;

public class PanelEditorInteger : PanelBase
{
	/// <summary>
	/// 修改文件的回调
	/// </summary>
	Action<int> mCallback;

	/// <summary>
	/// 值
	/// </summary>
	int mValue;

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
			// int.Parse throws on non-numeric text before the callback, leaving the panel open.
			mValue = int.Parse(mContainer["ValueInputField"].InputField.text);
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
		mValue = (int)args[0];
		mCallback = (Action<int>)args[1];
		mContainer["ValueInputField"].InputField.text = mValue.ToString();
	}

	public override void Refresh(params object[] args)
	{

	}

	public override void Hide()
	{
		mCallback = null;
	}
}
