/*
 * Edits a flags enum value with one toggle per enum member. Show converts the incoming int into
 * mValue of the given Type and builds the toggles. Each toggle ORs its bit in when ticked and XORs
 * it out when unticked, and OK hands the result back as an int.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PanelEditorEnumFlag : PanelBase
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
	Enum mValue;

	/// <summary>
	/// 列表
	/// </summary>
	ItemList mItemList;

	public override void Init(params object[] args)
	{
		mItemList = mContainer["ContentRoot"].ItemList;
		mItemList.Init();

		mContainer["OKBtn"].SetButtonOnClick(OnOKBtn);
		mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtn);
	}

	public override void UnInit()
	{

	}

	public override void Show(params object[] args)
	{
		mType = (Type)args[0];
		mValue = Enum.ToObject(mType, args[1]) as Enum;
		mCallback = (Action<int>)args[2];
		ShowList();
	}

	public override void Refresh(params object[] args)
	{

	}

	public override void Hide()
	{
		mCallback = null;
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

			item["Label"].Text.text = itemName;
			// Old listeners are removed before isOn is set, so setting the initial state from
			// HasFlag does not change mValue.
			item.Toggle.onValueChanged.RemoveAllListeners();
			//选择状态根据当前值处理
			item.Toggle.isOn = mValue.HasFlag(value);
			item.Toggle.onValueChanged.AddListener(isOn =>
			{
				int v = Convert.ToInt32(mValue);
				int valInt = Convert.ToInt32(value);
				//根据选择状态修改当前值
				if (isOn)
				{
					mValue = Enum.ToObject(mType, v | valInt) as Enum;
				}
				else
				{
					// XOR clears a bit that is set: unticking 0b0010 from 0b0110 gives 0b0100.
					mValue = Enum.ToObject(mType, v ^ valInt) as Enum;
				}
			});
		}
	}

	/// <summary>
	/// 点击确认按钮 响应回调
	/// </summary>
	private void OnOKBtn()
	{
		mCallback(Convert.ToInt32(mValue));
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
