/*
 * Describes one kind of map entity: what it stands for (Type plus TargetID), its attribute flags,
 * its time windows and its localized texts. Name and catalog lookups dispatch on Type to the
 * matching model through TargetID. Appear, disappear and chat texts come from the LanguageData
 * attached with SetLanguageData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapEntityInfo : ITreeViewData
{
	public string ID;
	public MapEntityType Type;
	public string TargetID;
	public EntityAttributes Attributes;
	public int ResetInterval;
	public List<TimeTable> TimeTableList;
	public List<string> SpecialInteractions;
	public Dictionary<string, RandomItem> ItemPool;
	private LanguageData mLanguaguageData;

	public string GetID()
	{
		return ID;
	}

	public TreeViewData Convert()
	{
		return new TreeViewData(this, false, TreeViewAttributes.None);
	}

	public string GetText()
	{
		return ID + "- " + SingletonMonoBehaviour<MapEntityModel>.Instance.GetEntityInfo(ID).GetName();
	}

	public bool CanAddData(TreeViewData treeViewData)
	{
		return true;
	}

	public bool CanAppear()
	{
		if (TimeTableList.Count == 0 || SingletonMonoBehaviour<TimeModel>.Instance.mUserData == null)
			return true;

		// Windows are half-open ranges of quarter counts: a start at quarter 96 with Duration 8
		// covers 96 to 103. Each window that contains now rolls 0 to 99 against Probability, so 30
		// gives a 30% chance, and overlapping windows each get their own roll.
		foreach (TimeTable data in TimeTableList)
		{
			int start = SingletonMonoBehaviour<TimeModel>.Instance.CalcTotalQuarters(data.DateTime);
			int end = start + data.Duration;
			int now = SingletonMonoBehaviour<TimeModel>.Instance.mUserData.TotalQuarters;
			if (now >= start && now < end && UnityEngine.Random.Range(0, 100) < data.Probability)
				return true;
		}

		return false;
	}
	
	public bool CheckAttributes(EntityAttributes attribute)
	{
		// True only when every bit of attribute is set; passing no bits gives true.
		return (Attributes & attribute) == attribute ;
	}

	public string GetName()
	{
		switch (Type)
		{
			case MapEntityType.Character:
			{
				return SingletonMonoBehaviour<CharacterModel>.Instance.GetChrInfoByID(TargetID).GetName();
			}
			case MapEntityType.Item:
			{
				return SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID(TargetID).GetName();
			}
			case MapEntityType.EnvironmentObj:
			{
				return SingletonMonoBehaviour<EnvironmentObjModel>.Instance.GetEnvObjInfo(TargetID).GetLanguageText("DefaultName");
			}
			case MapEntityType.Corpse:
			{
				return "尸体";
			}
		}

		return string.Empty;
	}

	public string GetCatalog()
	{
		switch (Type)
		{
			case MapEntityType.Character:
			{
				return SingletonMonoBehaviour<CharacterModel>.Instance.GetChrInfoByID(TargetID).Catalog;
			}
			case MapEntityType.Item:
			{
				ItemInfo info = SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID(TargetID);
				ItemTypeInfo itemTypeInfo = SingletonMonoBehaviour<ItemModel>.Instance.GetItemTypeInfo(info.Type);
				return Singleton<LocalizationManager>.Instance.GetText(itemTypeInfo.NameID);
			}
			case MapEntityType.EnvironmentObj:
			{
				return SingletonMonoBehaviour<EnvironmentObjModel>.Instance.GetEnvObjInfo(TargetID).Catalog;
			}
			case MapEntityType.Corpse:
			{
				return "通用";
			}
		}

		return string.Empty;
	}

	public void SetLanguageData(LanguageData languageData)
	{
		mLanguaguageData = languageData;
	}

	public LanguageData GetLanguageData()
	{
		return mLanguaguageData;
	}

	public string GetAppearDesc()
	{
		return mLanguaguageData.GetText("AppearDesc");
	}

	public string GetDisappearDesc()
	{
		return mLanguaguageData.GetText("DisappearDesc");
	}

	public LanguageData GetChatLanguage(EntityChatType type)
	{
		return mLanguaguageData.ChildMap[type.FastToString((int)type)];
	}

	public string GetChatText(EntityChatType type, int idx)
	{
		return mLanguaguageData.ChildMap[type.FastToString((int)type)].GetText(idx.ToString());
	}

	/// <summary>
	/// Keeps chat lines numbered without gaps: with keys 0 to 3 and idx 1, key 1 is dropped, 2 and
	/// 3 move down to 1 and 2, and the stale key 3 is removed. count is read before the removal so
	/// the loop still reaches the last key.
	/// </summary>
	public void RemoveChatText(EntityChatType type, int idx)
	{
		LanguageData languageData = GetChatLanguage(type);
		int count = languageData.Map.Count;
		languageData.Map.Remove(idx.ToString());
		for (int i = idx + 1; i < count; ++i)
		{
			languageData[(i - 1).ToString()] = languageData[i.ToString()];
		}
		if (languageData.Map.ContainsKey((count - 1).ToString()))
		{
			languageData.Map.Remove((count - 1).ToString());
		}
	}

	/// <summary>
	/// SwitchOn and SwitchOff use the environment object's own operation text when it isn't empty;
	/// any other type, or an empty custom text, falls back to the shared interaction name.
	/// </summary>
	public string GetGeneralInteractionName(int type)
	{
		// 环境物体自定义名称
		if ((int)GeneralInteractionType.SwitchOn == type)
		{
			string text = SingletonMonoBehaviour<EnvironmentObjModel>.Instance.GetEnvObjInfo(TargetID).GetLanguageText("SwitchOnOperationName");
			if (text.Length > 0) return text;
		}
		else if ((int)GeneralInteractionType.SwitchOff == type)
		{
			string text = SingletonMonoBehaviour<EnvironmentObjModel>.Instance.GetEnvObjInfo(TargetID).GetLanguageText("SwitchOffOperationName");
			if (text.Length > 0) return text;
		}

		return SingletonMonoBehaviour<MapInteractionModel>.Instance.GetGeneralInteractionName(type);
	}
}
