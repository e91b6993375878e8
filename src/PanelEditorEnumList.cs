/*
 * Edits a list of enum int values with one toggle per enum member. Show copies the caller's list
 * into a pooled working list, and the toggles change only that working list. OK copies it back
 * into the caller's list in place and calls the parameterless callback, so closing without OK
 * leaves the caller's list as it was.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelEditorEnumList : PanelBase
{
	/// <summary>
	/// 修改文件的回调
	/// </summary>
	Action mCallback;

	/// <summary>
	/// 类型
	/// </summary>
	Type mType;

	/// <summary>
	/// 参数项修改数组
	/// </summary>
	List<int> mValues;

	/// <summary>
	/// 临时修改的值数组
	/// </summary>
	List<int> mTempValues;

	/// <summary>
	/// 列表
	/// </summary>
	ItemList mItemList;

	public override void Init(params object[] args)
	{
		// The working list is taken from the pool once in Init and returned in UnInit. Hide only
		// clears it.
		mTempValues = ListPool<int>.Get();

		mItemList = mContainer["ItemList"].ItemList;
		mItemList.Init();

		mContainer["OKBtn"].SetButtonOnClick(OnOKBtn);
		mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtn);
	}

	public override void UnInit()
	{
		ListPool<int>.Recycle(mTempValues);
	}

	public override void Show(params object[] args)
	{
		mType = (Type)args[0];
		mValues = args[1] as List<int>;
		mTempValues.AddRange(mValues);
		mCallback = (Action)args[2];
		ShowList();
	}

	public override void Refresh(params object[] args)
	{

	}

	public override void Hide()
	{
		mTempValues.Clear();
		mCallback = null;
		mValues = null;
		mType = null;
	}

	/// <summary>
	/// 显示列表
	/// </summary>
	private void ShowList()
	{
		mItemList.Clear();

		foreach (Enum value in Enum.GetValues(mType))
		{
			string itemName = value.ToChinese();
			//跳过最后标记个数的枚举值
			if (itemName.Equals("Count"))
			{
				continue;
			}
			TransformContainer item = mContainer[mItemList.InstantiateItem()];

			item["Name"].Text.text = itemName;
			int intValue = Convert.ToInt32(value);
			item.Toggle.onValueChanged.RemoveAllListeners();
			// Listeners are removed before isOn is set, so restoring the initial state does not
			// add or remove values.
			item.Toggle.isOn = mTempValues.Contains(intValue);
			item.Toggle.onValueChanged.AddListener(isOn =>
			{
				if (isOn)
				{
					mTempValues.Add(intValue);
				}
				else
				{
					mTempValues.Remove(intValue);
				}
			});
		}
	}

	/// <summary>
	/// 点击确认按钮 响应回调
	/// </summary>
	private void OnOKBtn()
	{
		// The caller's list object is kept and refilled, so the caller sees the change through its
		// own reference.
		mValues.Clear();
		mValues.AddRange(mTempValues);
		mCallback();
		SingletonMonoBehaviour<UIManager>.Instance.Close(this);
	}
	/// <summary>
	/// 点击关闭按钮 响应回调
	/// </summary>
	private void OnCloseBtn()
	{
		SingletonMonoBehaviour<UIManager>.Instance.Close(this);
	}
}
