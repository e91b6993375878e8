/*
 * Lets the user edit one float. Show fills the input field from args[0] and keeps the
 * Action<float> from args[1]. OK parses the field, passes the number to the callback if one is
 * set, and closes this panel.
 */
using System;

public class PanelEditorFloat : PanelBase
{
	/// <summary>
	/// 修改文件的回调
	/// </summary>
	Action<float> mCallback;

	/// <summary>
	/// 值
	/// </summary>
	float mValue;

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
			mValue = float.Parse(mContainer["ValueInputField"].InputField.text);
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
		mValue = (float)args[0];
		mCallback = (Action<float>)args[1];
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
