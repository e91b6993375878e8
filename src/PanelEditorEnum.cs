/*
 * Picks one value of any enum type from a dropdown. Show takes the Type, the current int value and
 * an Action<int>, fills the dropdown from Enum.GetValues, and records each option's int value in
 * mEnumValueList. OK maps the chosen option back through that list to the callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelEditorEnum : PanelBase
{
	/// <summary>
	/// 修改文件的回调
	/// </summary>
	Action<int> mCallback;

	/// <summary>
	/// 类型
	/// </summary>
	Type mType;

	/// <summary>
	/// 值
	/// </summary>
	int mValue;

	/// <summary>
	/// 类型下拉
	/// </summary>
	Dropdown mTypeDropdown;

	/// <summary>
	/// 枚举类型值列表
	/// </summary>
	List<int> mEnumValueList = new List<int>();

	public override void Init(params object[] args)
	{
		mContainer["OKBtn"].SetButtonOnClick(OnOKBtnClick);
		mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtnClick);

		mTypeDropdown = mContainer["TypeDropdown"].Dropdown;
	}

	public override void UnInit()
	{

	}

	public override void Show(params object[] args)
	{
		mType = (Type)args[0];
		mValue = (int)args[1];
		mCallback = (Action<int>)args[2];

		mTypeDropdown.ClearOptions();
		Array values = Enum.GetValues(mType);
		int selectIndex = 0;
		for (int i = 0; i < values.Length; i++)
		{
			string itemName = ((Enum)values.GetValue(i)).ToChinese();
			//跳过最后标记个数的枚举值
			if (itemName.Equals("Count"))
			{
				continue;
			}
			// Entries whose display name is "Count" get no option and no list slot, so each option
			// index matches its index in mEnumValueList.
			int value = (int)values.GetValue(i);
			Dropdown.OptionData optionData = new Dropdown.OptionData(itemName);
			mTypeDropdown.options.Add(optionData);
			if (value == mValue)
			{
				selectIndex = i;
			}
			mEnumValueList.Add(value);
		}
		mTypeDropdown.value = selectIndex;
	}

	public override void Refresh(params object[] args)
	{

	}

	public override void Hide()
	{
		// Emptied on Hide, so the next Show builds the option-to-value list from scratch instead
		// of appending to it.
		mEnumValueList.Clear();
		mCallback = null;
	}

	public void OnOKBtnClick()
	{
		if (mCallback != null)
		{
			mValue = mEnumValueList[mTypeDropdown.value];
			mCallback(mValue);
		}
		SingletonMonoBehaviour<UIManager>.Instance.CloseUnique(PanelEnum.EditorEnum);
	}

	public void OnCloseBtnClick()
	{
		SingletonMonoBehaviour<UIManager>.Instance.CloseUnique(PanelEnum.EditorEnum);
	}
}
