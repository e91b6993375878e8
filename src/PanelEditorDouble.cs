/*
 * Lets the user edit one double. Show puts the given value in the input field and keeps the
 * callback. OK parses the field text, passes the number to the callback, and closes the unique
 * EditorDouble panel.
 */
using System;

public class PanelEditorDouble : PanelBase
{
	/// <summary>
	/// 修改文件的回调
	/// </summary>
	Action<double> mCallback;

	/// <summary>
	/// 值
	/// </summary>
	double mValue;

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
		// If no callback is set, OK only closes the panel.
		if (mCallback != null)
		{
			mValue = double.Parse(mContainer["ValueInputField"].InputField.text);
			mCallback(mValue);
		}
		SingletonMonoBehaviour<UIManager>.Instance.CloseUnique(PanelEnum.EditorDouble);
	}

	public void OnCloseBtnClick()
	{
		SingletonMonoBehaviour<UIManager>.Instance.CloseUnique(PanelEnum.EditorDouble);
	}

	public override void Show(params object[] args)
	{
		mValue = (double)args[0];
		mCallback = (Action<double>)args[1];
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
