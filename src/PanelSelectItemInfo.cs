using System;
using System.Collections.Generic;

/// <summary>
/// Item picker: one row per item info of the map (item infos by type); a click hands the info's
/// ID to the callback and closes the picker.
/// </summary>
public class PanelSelectItemInfo : PanelBase
{
	private ItemList mItemInfoList;
	private Action<string> mCallback;

	public override void Init(params object[] args)
	{
		mItemInfoList = mContainer["ItemInfoList"].ItemList;
		mItemInfoList.Init();
		mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtnClick);
	}

	public override void UnInit()
	{

	}

	public override void Show(params object[] args)
	{
		mCallback = (Action<string>)args[1];
		mItemInfoList.Clear(true);
		foreach (var infoList in ((Dictionary<int, List<ItemInfo>>)args[0]).Values)
		{
			foreach (var info in infoList)
			{
				string infoID = info.ID;
				var container = mContainer[mItemInfoList.InstantiateItem()];
				container.SetButtonOnClick(() => OnItemClick(infoID));
				container["Text"].Text.text = info.GetName();
			}
		}
	}

	public override void Refresh(params object[] args)
	{

	}

	public override void Hide()
	{
		mCallback = null;
	}

	private void OnItemClick(string infoID)
	{
		var callback = mCallback;
		SingletonMonoBehaviour<UIManager>.Instance.Close(this);
		callback?.Invoke(infoID);
	}

	public void OnCloseBtnClick()
	{
		SingletonMonoBehaviour<UIManager>.Instance.Close(this);
	}
}
