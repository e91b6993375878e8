/*
 * Edits the random-quest definitions held by RandomQuestModel: a list of all quests, and for the
 * selected quest its name, descriptions, weight, durations, attribute flags, entities, triggers,
 * random items, map regions and stages. Init builds the controls once and wires them to handlers,
 * then UpdateQuestList fills the quest rows; turning a row on calls OnQuestItem, which stores
 * mCurQuest and rebuilds every sub-list through its Update method. Each sub-list keeps its own
 * selected index, and the detail handlers check that index against the list's count before
 * touching an entry. All edits are written straight into the in-memory quest objects, and only the
 * Save button calls SaveInfo on the model. Row callbacks capture a copy of their loop index, so
 * any removal rebuilds the whole list to renumber the remaining rows.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PanelEditorRandomQuest : PanelBase
{
	/// <summary>
	/// Left-hand list of quest rows; UpdateQuestList rebuilds it from the model's full quest map.
	/// </summary>
	private ItemList mQuestList;
	/// <summary>
	/// Set together with mCurQuest in OnQuestItem and replaced after an ID change; several handlers
	/// treat a non-empty value as "a quest is selected".
	/// </summary>
	private string mCurQuestID;
	/// <summary>
	/// Quest currently shown in the detail area. Every edit handler writes into this object
	/// directly, so changes are visible to the model at once, without a separate apply step.
	/// </summary>
	private RandomQuestInfo mCurQuest;
	private InputField mNameInput;
	private InputField mQuestWeightInput;
	private InputField mMinDurationInput;
	private InputField mMaxDurationInput;
	private ItemList mAttributeItemList;
	private ItemList mEntityItemList;
	/// <summary>
	/// Index into mCurQuest.EntityInfoList of the entity whose detail is shown; UpdateEntityList
	/// resets it to 0 on every rebuild.
	/// </summary>
	private int mCurQuestEntityIdx;
	private ItemList mTriggerItemList;
	/// <summary>
	/// Classified item table fetched once in Init and passed unchanged to the item selector panel
	/// each time an item weight is added.
	/// </summary>
	private Dictionary<int, List<ItemInfo>> mItemInfoMap;
	private ItemList mRandomItemList;
	/// <summary>
	/// Index into mCurQuest.RandomItemList of the entry shown in the item detail; reset to 0
	/// whenever that list is rebuilt.
	/// </summary>
	private int mCurRandomItemIdx;
	private ItemList mItemWeightItemList;
	private InputField mMinAmountInputField;
	private InputField mMaxAmountInputField;
	private Dropdown mItemPlaceTypeDropdown;
	private InputField mPlaceEntityIdxInputField;
	private InputField mPlaceMapRegionIdxInputField;
	/// <summary>
	/// Deep copy of one random item's weight map, made by the Copy button and merged into another
	/// entry by Paste; later edits to the source entry do not reach it.
	/// </summary>
	private Dictionary<string, int> mItemClipBoard;
	private ItemList mQuestMapRegionItemList;
	/// <summary>
	/// Index into mCurQuest.MapRegionList of the region entry shown in the detail; reset to 0
	/// whenever that list is rebuilt.
	/// </summary>
	private int mCurQuestMapRegionIdx;
	private ItemList mMapRegionWeightItemList;
	private Dropdown mMapRegionTypeDropdown;
	private InputField mRegionEntityIdxInputField;
	/// <summary>
	/// Deep copy of one map-region entry's weighted region list, made by Copy and appended by
	/// Paste.
	/// </summary>
	private List<MapRegion> mMapRegionClipboard;
	private ItemList mStageItemList;

	public override void Init(params object[] args)
	{
		// Loaded before any control exists because the item-weight add handler hands this same map
		// to the selector panel.
		mItemInfoMap = ItemModel.Instance.GetClassifiedItemInfoMap();

		mQuestList = mContainer["QuestList"].ItemList;
		mQuestList.Init();

		mNameInput = mContainer["NameRoot"]["Name"].InputField;
		mNameInput.onEndEdit.AddListener((content) => OnEndEditName());
		mContainer["EditIDBtn"].SetButtonOnClick(OnEditIDBtn);
		mContainer["AskDescEditBtn"].SetButtonOnClick(OnAskDescEditBtn);
		mContainer["GenDescEditBtn"].SetButtonOnClick(OnGenDescEditBtn);

		mQuestWeightInput = mContainer["QuestWeightInputField"].InputField;
		mQuestWeightInput.onEndEdit.AddListener(OnQuestWeightEndEdit);
		mMinDurationInput = mContainer["MinDurationInputField"].InputField;
		mMinDurationInput.onEndEdit.AddListener(OnMinDurationEndEdit);
		mMaxDurationInput = mContainer["MaxDurationInputField"].InputField;
		mMaxDurationInput.onEndEdit.AddListener(OnMaxDurationEndEdit);
		
		mAttributeItemList = mContainer["AttributeItemList"].ItemList;
		mAttributeItemList.Init();
		// The attribute toggles are created in Enum.GetValues order, and OnQuestItem later reads
		// them back by the same position i, so both loops must walk the values in the same order.
		Array attributeArray = Enum.GetValues(typeof(RandomQuestAttribute));
		for (int i = 0; i < attributeArray.Length; ++i)
		{
			RandomQuestAttribute attribute = (RandomQuestAttribute)attributeArray.GetValue(i);
			Transform trans = mAttributeItemList.InstantiateItem();
			TransformContainer attributeUI = mContainer[trans];
			attributeUI["AttributeText"].Text.text = attribute.ToChinese();
			// Adds the flag with OR when a toggle turns on and clears it with AND NOT when it
			// turns off; for example Attributes A|B with B switched off becomes A. OnQuestItem
			// assigns mCurQuest before syncing the toggles, so the handlers raised by that sync
			// write into the newly selected quest.
			attributeUI.SetToggleOnValueChanged((isOn) => {
				if (mCurQuest != null)
				{
					if (isOn)
					{
						mCurQuest.Attributes |= attribute;
					}
					else
					{
						mCurQuest.Attributes &= ~attribute;


					}
				}
			});

		}
			// Writes the typed gender flag into the selected entity; the index check skips the
			// write when the entity list is shorter than the stored index, for example an empty
			// list after its last entity was removed, since the rebuild resets the index to 0 and
			// 0 < 0 is false.
			mContainer["GenderFlag"].SetInputFieldOnEndEdit((value) =>
			{
				if (mCurQuestEntityIdx < mCurQuest.EntityInfoList.Count)
				{
					mCurQuest.EntityInfoList[mCurQuestEntityIdx].GenderFlag=int.Parse(value);
				}
			});
		mRandomItemList = mContainer["RandomItemList"].ItemList;
		mRandomItemList.Init();
		mContainer["AddRandomItemBtn"].SetButtonOnClick(OnAddRandomItemBtn);

		mItemWeightItemList = mContainer["ItemWeightItemList"].ItemList;
		mItemWeightItemList.Init();
		mContainer["AddItemWeightBtn"].SetButtonOnClick(OnAddItemWeightBtn);
		mContainer["ClearItemWeightBtn"].SetButtonOnClick(OnClearItemWeightBtn);
		mContainer["CopyItemWeightBtn"].SetButtonOnClick(OnCopyItemWeightBtn);
		mContainer["PasteItemWeightBtn"].SetButtonOnClick(OnPasteItemWeightBtn);

		mMinAmountInputField = mContainer["MinAmountInputField"].InputField;
		mMinAmountInputField.onEndEdit.AddListener((content) => OnMinAmountEndEdit());
		mMaxAmountInputField = mContainer["MaxAmountInputField"].InputField;
		mMaxAmountInputField.onEndEdit.AddListener((content) => OnMaxAmountEndEdit());

		// The options follow the enum from None up to, but not including, Count;
		// UpdateRandomItemInfo sets the dropdown by casting the place type to int, and the change
		// handler casts the option index back.
		mItemPlaceTypeDropdown = mContainer["ItemPlaceTypeDropdown"].Dropdown;
		mItemPlaceTypeDropdown.ClearOptions();
		// The name list is borrowed from a pool and handed back once AddOptions has built its
		// option entries from it.
		List<string> zodiacNameList = ListPool<string>.Get();
		for (RandomQuestItemPlaceType zodiac = RandomQuestItemPlaceType.None; zodiac < RandomQuestItemPlaceType.Count; ++zodiac)
		{
			zodiacNameList.Add(zodiac.ToChinese());
		}
		mItemPlaceTypeDropdown.AddOptions(zodiacNameList);
		ListPool<string>.Recycle(zodiacNameList);

		mPlaceEntityIdxInputField = mContainer["PlaceEntityIdxInputField"].InputField;
		mPlaceEntityIdxInputField.onEndEdit.AddListener(OnPlaceEntityIdxInputFieldEndEdit);

		mPlaceMapRegionIdxInputField = mContainer["PlaceMapRegionIdxInputField"].InputField;
		mPlaceMapRegionIdxInputField.onEndEdit.AddListener(OnPlaceMapRegionIdxInputFieldEndEdit);
		
		mEntityItemList = mContainer["EntityItemList"].ItemList;
		mEntityItemList.Init();
		mContainer["AddEntityBtn"].SetButtonOnClick(OnAddEntityBtnClick);
		mContainer["AddEntityWeightBtn"].SetButtonOnClick(OnAddEntityWeightBtnClick);

		mTriggerItemList = mContainer["TriggerItemList"].ItemList;
		mTriggerItemList.Init();
		mContainer["AddTriggerBtn"].SetButtonOnClick(OnAddTriggerBtnClick);

		mQuestMapRegionItemList = mContainer["QuestMapRegionItemList"].ItemList;
		mQuestMapRegionItemList.Init();

		// Same pattern as the place-type dropdown, starting at Entity; UpdateCurMapRegionInfo and
		// OnMapRegionTypeDropdownValueChanged cast between option index and region type.
		mMapRegionTypeDropdown = mContainer["MapRegionTypeDropdown"].Dropdown;
		mMapRegionTypeDropdown.ClearOptions();
		List<string> zodiacNameList2 = ListPool<string>.Get();
		for (RandomQuestMapRegionType zodiac = RandomQuestMapRegionType.Entity; zodiac < RandomQuestMapRegionType.Count; ++zodiac)
		{
			zodiacNameList2.Add(zodiac.ToChinese());
		}
		mMapRegionTypeDropdown.AddOptions(zodiacNameList2);
		ListPool<string>.Recycle(zodiacNameList2);

		mRegionEntityIdxInputField = mContainer["RegionEntityIdxInputField"].InputField;
		mRegionEntityIdxInputField.onEndEdit.AddListener(OnRegionEntityIdxInputFieldEndEdit);

		mMapRegionWeightItemList = mContainer["MapRegionWeightItemList"].ItemList;
		mMapRegionWeightItemList.Init();

		mContainer["AddQuestMapRegionBtn"].SetButtonOnClick(OnAddQuestMapRegionBtn);
		mContainer["AddMapRegionWeightBtn"].SetButtonOnClick(OnAddMapRegionWeightBtn);
		mContainer["ClearMapRegionWeightBtn"].SetButtonOnClick(OnClearMapRegionWeightBtn);
		mContainer["CopyMapRegionWeightBtn"].SetButtonOnClick(OnCopyMapRegionWeightBtn);
		mContainer["PasteMapRegionWeightBtn"].SetButtonOnClick(OnPasteMapRegionWeightBtn);

		mStageItemList = mContainer["StageItemList"].ItemList;
		mStageItemList.Init();
		mContainer["AddStageItemBtn"].SetButtonOnClick(AddStageItemBtn);

		mContainer["NewBtn"].SetButtonOnClick(OnNewBtn);
		mContainer["DuplicateBtn"].SetButtonOnClick(OnDuplicateBtn);
		mContainer["RevertBtn"].SetButtonOnClick(OnRevertBtn);
		mContainer["SaveBtn"].SetButtonOnClick(OnSaveBtn);
		mContainer["CloseBtn"].SetButtonOnClick(OnCloseBtn);

		// Runs last because selecting the first quest calls OnQuestItem, which writes into every
		// control bound above.
		UpdateQuestList();
	}

	public override void UnInit()
	{
	}

	public override void Show(params object[] args)
	{
	}

	public override void Refresh(params object[] args)
	{
	}

	public override void Hide()
	{
	}

	/// <summary>
	/// Only closes the panel; it does not call SaveInfo, so anything not saved stays only in the
	/// model's in-memory data.
	/// </summary>
	public void OnCloseBtn()
	{
		UIManager.Instance.CloseUnique(PanelEnum.EditorRandomQuest);
	}

	/// <summary>
	/// Rebuilds every quest row and the ID-to-row map, then turns on the first row, which selects
	/// that quest through its toggle handler. If the first quest is already mCurQuest, OnQuestItem
	/// returns without refreshing the detail area.
	/// </summary>
	public void UpdateQuestList()
	{
		mQuestList.Clear();
		mQuestUIMap.Clear();
		Dictionary<string, RandomQuestInfo> questInfoMap = RandomQuestModel.Instance.GetAllQuestInfoMap();
		foreach (var item in questInfoMap)
		{
			RandomQuestInfo quest = item.Value;
			Transform trans = mQuestList.InstantiateItem(-1, false);
			TransformContainer questUI = mContainer[trans];
			// Registered so that name and ID edits can update this row's labels later without
			// rebuilding the whole list.
			mQuestUIMap[quest.ID] = questUI;
			questUI["IDText"].Text.text = quest.ID;
			questUI["Name"].Text.text = quest.Name;
			// Old listeners are dropped before isOn is reset, so clearing the toggle cannot fire a
			// selection handler left over from an earlier build.
			questUI.Toggle.onValueChanged.RemoveAllListeners();
			questUI.Toggle.isOn = false;
			questUI.SetToggleOnValueChanged((isOn) =>
			{
				if (isOn)
				{
					OnQuestItem(quest);
				}
			});
			questUI.Active = true;
		}

		if (questInfoMap.Count > 0)
		{
			// Turning this toggle on raises the handler bound above, which calls OnQuestItem for
			// the first quest in the map's enumeration order.
			mContainer[mQuestList.GetItem(0)].Toggle.isOn=true;
		}
	}

	/// <summary>
	/// Returns null when no row is registered for the ID.
	/// </summary>
	private TransformContainer GetQuestUI(string questID)
	{
		TransformContainer container = null;
		mQuestUIMap.TryGetValue(questID, out container);
		return container;
	}

	/// <summary>
	/// Does nothing for null or for the quest already shown, so re-clicking the selected row keeps
	/// the current sub-list selections. Otherwise it fills the header fields and attribute toggles,
	/// then rebuilds the entity, trigger, random item, stage and map-region lists, each of which
	/// resets its own selection to the first entry.
	/// </summary>
	public void OnQuestItem(RandomQuestInfo quest)
	{
		if (mCurQuest != quest && quest != null)
		{
			// Assigned before anything else because the attribute toggle handlers and all the
			// Update methods below read mCurQuest.
			mCurQuest = quest;
			mCurQuestID = quest.ID;
			mContainer["ID"].Text.text = $"{quest.ID}";
			mNameInput.text = mCurQuest.Name;
			mContainer["AskDescText"].Text.text = mCurQuest.GetLanguageData().GetText("AskDesc");
			mContainer["GenDescText"].Text.text = mCurQuest.GetLanguageData().GetText("GenDesc");
			mQuestWeightInput.text = mCurQuest.Weight.ToString();
			mMinDurationInput.text = mCurQuest.DurationMin.ToString();
			mMaxDurationInput.text = mCurQuest.DurationMax.ToString();

			Array attributeArray = Enum.GetValues(typeof(RandomQuestAttribute));
			for (int i = 0; i < attributeArray.Length; ++i)
			{
				RandomQuestAttribute attribute = (RandomQuestAttribute)attributeArray.GetValue(i);
				Transform trans = mAttributeItemList.GetItem(i);
				TransformContainer attributeUI = mContainer[trans];
				// Toggle i matches attribute value i because Init created the toggles in the same
				// enum order.
				attributeUI.Toggle.isOn = mCurQuest.CheckAttributes(attribute);
			}
			UpdateEntityList();
			UpdateTriggerList();
			UpdateRandomItemList();
			UpdateStageItemList();
			UpdateQuestMapRegionItemList();
		}
	}

	/// <summary>
	/// Writes the new name into the quest and mirrors it onto the quest's row through mQuestUIMap,
	/// without rebuilding the list.
	/// </summary>
	public void OnEndEditName()
	{
		if (!string.IsNullOrEmpty(mCurQuestID))
		{
			mCurQuest.Name = mNameInput.text;
			TransformContainer questUI = GetQuestUI(mCurQuestID);
			questUI["Name"].Text.text = mNameInput.text;
		}
	}

	/// <summary>
	/// Opens the string editor prefilled with the current ID. The callback reads mCurQuest when the
	/// editor returns, not when the button was pressed. Only if the model accepts the new ID does
	/// the row move from the old key to the new one in mQuestUIMap and the header and mCurQuestID
	/// change.
	/// </summary>
	private void OnEditIDBtn()
	{
		if (mCurQuest != null)
		{
			Action<string> OnEndEdit = (newID) =>
			{
				// Captured before SetQuestID because the row is still registered under the old ID
				// at this point.
				string oldID = mCurQuest.ID;
				if (RandomQuestModel.Instance.SetQuestID(mCurQuest.ID, newID))
				{
					TransformContainer questUI = GetQuestUI(oldID);
					mQuestUIMap.Remove(oldID);
					mQuestUIMap[newID] = questUI;
					questUI["IDText"].Text.text = mCurQuest.ID;
					questUI["Name"].Text.text = mCurQuest.Name;

					mContainer["ID"].Text.text = $"{newID}";
					mCurQuestID = newID;
				}
			};
			UIManager.Instance.OpenUnique(PanelEnum.EditorString, mCurQuest.ID, OnEndEdit);
		}
	}

	private void OnAskDescEditBtn()
	{
		if (mCurQuest != null)
		{
			// The returned path is ignored; the label simply rereads the AskDesc text from the
			// quest's language data after editing.
			Action<string> OnEndEdit = (path) =>
			{
				mContainer["AskDescText"].Text.text = mCurQuest.GetLanguageData().GetText("AskDesc");
			};
			UIManager.Instance.OpenUnique(PanelEnum.EditorLanguageData, mCurQuest.GetLanguageData(), OnEndEdit, "AskDesc");
		}
	}

	private void OnGenDescEditBtn()
	{
		if (mCurQuest != null)
		{
			// Same as the AskDesc editor but for the GenDesc key.
			Action<string> OnEndEdit = (path) =>
			{
				mContainer["GenDescText"].Text.text = mCurQuest.GetLanguageData().GetText("GenDesc");
			};
			UIManager.Instance.OpenUnique(PanelEnum.EditorLanguageData, mCurQuest.GetLanguageData(), OnEndEdit, "GenDesc");
		}
	}

	/// <summary>
	/// Text that is not an integer is ignored, leaving the quest's stored weight unchanged.
	/// </summary>
	private void OnQuestWeightEndEdit(string content)
	{
		if (!string.IsNullOrEmpty(mCurQuestID))
		{
			if (int.TryParse(content, out int weight))
			{
				mCurQuest.Weight = weight;
			}
		}
	}

	/// <summary>
	/// Non-integer text is ignored and the stored minimum duration stays as it was.
	/// </summary>
	private void OnMinDurationEndEdit(string content)
	{
		if (!string.IsNullOrEmpty(mCurQuestID))
		{
			if (int.TryParse(content, out int minDuration))
			{
				mCurQuest.DurationMin = minDuration;
			}
		}
	}

	/// <summary>
	/// Non-integer text is ignored and the stored maximum duration stays as it was.
	/// </summary>
	private void OnMaxDurationEndEdit(string content)
	{
		if (!string.IsNullOrEmpty(mCurQuestID))
		{
			if (int.TryParse(content, out int maxDuration))
			{
				mCurQuest.DurationMax = maxDuration;
			}
		}
	}

	/// <summary>
	/// An empty ID from the editor does nothing, and if the model returns null the list is not
	/// rebuilt. After a rebuild the first row is selected, not the new quest.
	/// </summary>
	public void OnNewBtn()
	{
		Action<string> OnEndEdit = (questID) =>
		{
			if (!string.IsNullOrEmpty(questID))
			{
				RandomQuestInfo info = RandomQuestModel.Instance.CreateQuestInfo(questID);
				if (info != null)
				{
					UpdateQuestList();
				}
			}
		};
		UIManager.Instance.OpenUnique(PanelEnum.EditorString, "", OnEndEdit);
	}

	public void OnDuplicateBtn()
	{
		if (mCurQuest != null)
		{
			Action<string> OnEndEdit = (newID) =>
			{
				// Duplicates the quest selected when the editor returns, under the ID typed into
				// it.
				RandomQuestInfo newInfo = RandomQuestModel.Instance.DuplicateQuestInfo(mCurQuest, newID);
				// UpdateQuestList selects the first row; the duplicate is selected after it.
				UpdateQuestList();
				OnQuestItem(newInfo);
			};
			UIManager.Instance.OpenUnique(PanelEnum.EditorString, "", OnEndEdit);
		}
	}

	/// <summary>
	/// Asks the model to restore its data, then rebuilds the quest list so that the rows and the
	/// selection reflect the restored quests.
	/// </summary>
	public void OnRevertBtn()
	{
		RandomQuestModel.Instance.Revert();
		UpdateQuestList();
	}

	public void OnSaveBtn()
	{
		RandomQuestModel.Instance.SaveInfo();
	}

	/// <summary>
	/// One row per entity, labelled with its index. Each row captures its own index; removing
	/// entity 1 of 3 rebuilds the list, so the old entity 2 becomes row 1 with a handler bound to
	/// index 1. After the rebuild the first entity's detail is shown.
	/// </summary>
	private void UpdateEntityList()
	{
		mEntityItemList.Clear();

		if (mCurQuest != null)
		{
			for (int i = 0; i < mCurQuest.EntityInfoList.Count; i++)
			{
				int idx = i;
				Transform trans = mEntityItemList.InstantiateItem();
				TransformContainer uiContainer = mContainer[trans];
				RandomQuestEntityInfo questEntityInfo = mCurQuest.EntityInfoList[i];
				uiContainer["IdxText"].Text.text = idx.ToString();

				uiContainer["Toggle"].SetToggleOnValueChanged((isOn) =>
				{
					if (isOn)
					{
						mCurQuestEntityIdx = idx;
						UpdateCurQuestEntityInfo();
					}
				});

				uiContainer["RemoveEntityBtn"].SetButtonOnClick(() =>
				{
					// Removal is by position, which is why the list is rebuilt at once rather than
					// just deleting the row.
					mCurQuest.EntityInfoList.RemoveAt(idx);
					UpdateEntityList();
				});
			}
			mCurQuestEntityIdx = 0;
			UpdateCurQuestEntityInfo();
		}
	}

	/// <summary>
	/// Renders the detail of the entity at mCurQuestEntityIdx and does nothing when the index is
	/// out of range. RandomIdleMan shows the gender flag tab; EntityInfo shows a map-region index
	/// and weights keyed by map entity info IDs; any other type shows weights keyed by editor
	/// entity data IDs.
	/// </summary>
	private void UpdateCurQuestEntityInfo()
	{
		if (mCurQuest != null && mCurQuestEntityIdx < mCurQuest.EntityInfoList.Count)
		{
			RandomQuestEntityInfo questEntityInfo = mCurQuest.EntityInfoList[mCurQuestEntityIdx];

			// The listener is cleared before the options and value are replaced, so setting the
			// value below cannot call the handler, which would re-render this method again.
			mContainer["EntityInfoRoot"]["TypeDropdown"].SetDropdownOnValueChanged(null);
			mContainer["EntityInfoRoot"]["TypeDropdown"].Dropdown.ClearOptions();
			List<string> typeNameList = ListPool<string>.Get();
			for (RandomQuestEntityType type = RandomQuestEntityType.RandomIdleMan; type < RandomQuestEntityType.Count; ++type)
			{
				typeNameList.Add(type.ToChinese());
			}
			mContainer["EntityInfoRoot"]["TypeDropdown"].Dropdown.AddOptions(typeNameList);
			mContainer["EntityInfoRoot"]["TypeDropdown"].Dropdown.value = (int)questEntityInfo.Type;
			// Changing the type stores it and re-renders, switching the visible tab and weight
			// map.
			mContainer["EntityInfoRoot"]["TypeDropdown"].SetDropdownOnValueChanged((index) =>
			{
				questEntityInfo.Type = (RandomQuestEntityType)index;
				UpdateCurQuestEntityInfo();
			});
			ListPool<string>.Recycle(typeNameList);

			// Same clear-then-set order as the type dropdown, so syncing isOn does not write back
			// into the entity.
			mContainer["AskPosToggle"].SetToggleOnValueChanged(null);
			mContainer["AskPosToggle"].Toggle.isOn = questEntityInfo.AskPos;
			mContainer["AskPosToggle"].SetToggleOnValueChanged((isOn) => {
				questEntityInfo.AskPos = isOn;
			});

			if (questEntityInfo.Type == RandomQuestEntityType.RandomIdleMan)
			{
				// The tab is chosen by the type's integer value here, while the other types switch
				// to the tab named InfoRoot.
				mContainer["EntityInfoRoot"].TabGroup.Switch((int)questEntityInfo.Type);
				mContainer["GenderFlag"].InputField.text= questEntityInfo.GenderFlag.ToString();
				
			}
			else
			{
				mContainer["EntityInfoRoot"].TabGroup.Switch("InfoRoot");

				ItemList weightItemList = mContainer["EntityInfoRoot"]["EntityWeightItemList"].ItemList;
				// The weight list is reinitialized on every render before its rows are added
				// again.
				weightItemList.Init();

				if (questEntityInfo.Type == RandomQuestEntityType.EntityInfo)
				{
					mContainer["EntityInfoRoot"]["MapRegionIdxInputField"].Active = true;
					mContainer["EntityInfoRoot"]["MapRegionIdxInputField"].InputField.text = questEntityInfo.MapRegionIdx.ToString();
					mContainer["EntityInfoRoot"]["MapRegionIdxInputField"].SetInputFieldOnEndEdit((content) =>
					{
						if (int.TryParse(content, out int idex))
						{
							questEntityInfo.MapRegionIdx = idex;
						}
					});

					// Maps missing on loaded entities are created here, so the weight add handler
					// can write into them afterwards.
					if (questEntityInfo.mEntityInfoWeightMap == null)
					{
						questEntityInfo.mEntityInfoWeightMap = new Dictionary<string, int>();
					}
					foreach (var item in questEntityInfo.mEntityInfoWeightMap)
					{
						Transform trans = weightItemList.InstantiateItem();
						TransformContainer weightUI = mContainer[trans];
						string entityInfoID = item.Key;
						// IDs that no longer resolve are still listed with placeholder text, so
						// their weights can be seen and removed.
						MapEntityInfo entityInfo = MapEntityModel.Instance.GetEntityInfo(entityInfoID);
						if (entityInfo != null)
						{
							weightUI["EntityIDText"].Text.text = entityInfo.ID;
							weightUI["EntityNameText"].Text.text = entityInfo.GetName();
						}
						else
						{
							weightUI["EntityIDText"].Text.text = "无";
							weightUI["EntityNameText"].Text.text = "无";
						}
						weightUI["EntityWeightInputField"].InputField.text = item.Value.ToString();
						weightUI["EntityWeightInputField"].SetInputFieldOnEndEdit((content) =>
						{
							if (int.TryParse(content, out int weight))
							{
								// Edits write into the map from a later callback, not during the
								// foreach, and keep the key's entry in place.
								questEntityInfo.mEntityInfoWeightMap[entityInfoID] = weight;
							}
						});
						weightUI["RemoveEntityWeightBtn"].SetButtonOnClick(() => {
							// Removes this ID's weight and re-renders, so the remaining rows are
							// rebuilt from the map.
							questEntityInfo.mEntityInfoWeightMap.Remove(entityInfoID);
							UpdateCurQuestEntityInfo();
						});
					}
				}
				else
				{
					mContainer["EntityInfoRoot"]["MapRegionIdxInputField"].Active = false;

					// Same lazy creation as above, for the entity data weight map used by every
					// type other than RandomIdleMan and EntityInfo.
					if (questEntityInfo.mEntityDataWeightMap == null)
					{
						questEntityInfo.mEntityDataWeightMap = new Dictionary<string, int>();
					}
					foreach (var item in questEntityInfo.mEntityDataWeightMap)
					{
						Transform trans = weightItemList.InstantiateItem();
						TransformContainer weightUI = mContainer[trans];
						string entityDataID = item.Key;
						// Looked up through the editor data accessor; unresolved IDs show
						// placeholder text as in the EntityInfo branch.
						MapEntityData entityData = MapEntityModel.Instance.GetEditorEntityData(entityDataID);
						if (entityData != null)
						{
							weightUI["EntityIDText"].Text.text = entityData.ID;
							weightUI["EntityNameText"].Text.text = entityData.GetName();
						}
						else
						{
							weightUI["EntityIDText"].Text.text = "无";
							weightUI["EntityNameText"].Text.text = "无";
						}
						weightUI["EntityWeightInputField"].InputField.text = item.Value.ToString();
						weightUI["EntityWeightInputField"].SetInputFieldOnEndEdit((content) =>
						{
							if (int.TryParse(content, out int weight))
							{
								questEntityInfo.mEntityDataWeightMap[entityDataID] = weight;
							}
						});
						weightUI["RemoveEntityWeightBtn"].SetButtonOnClick(() => {
							questEntityInfo.mEntityDataWeightMap.Remove(entityDataID);
							UpdateCurQuestEntityInfo();
						});
					}
				}
			}
		}
	}

	/// <summary>
	/// Appends an entity of type RandomIdleMan with both weight maps empty and AskPos on, then
	/// rebuilds the list, which moves the selection back to the first entity.
	/// </summary>
	private void OnAddEntityBtnClick()
	{
		RandomQuestEntityInfo areaInfo = new RandomQuestEntityInfo();
		areaInfo.Type = RandomQuestEntityType.RandomIdleMan;
		areaInfo.mEntityDataWeightMap = new Dictionary<string, int>();
		areaInfo.mEntityInfoWeightMap = new Dictionary<string, int>();
		areaInfo.AskPos = true;
		mCurQuest.EntityInfoList.Add(areaInfo);
		UpdateEntityList();
	}

	/// <summary>
	/// Only EntityInfo and EntityData entities open a selector; for any other type the button does
	/// nothing.
	/// </summary>
	private void OnAddEntityWeightBtnClick()
	{
		if (mCurQuest != null && mCurQuestEntityIdx < mCurQuest.EntityInfoList.Count)
		{
			RandomQuestEntityInfo questEntityInfo = mCurQuest.EntityInfoList[mCurQuestEntityIdx];
			if (questEntityInfo.Type == RandomQuestEntityType.EntityInfo)
			{
				Action<List<string>> onEndEdit = (entityList) =>
				{
					if (entityList.Count > 0)
					{
						for (int i = 0; i < entityList.Count; i++)
						{
							// Every picked ID is set to weight 1, replacing an existing weight; an
							// entity already at weight 5 that is picked again becomes 1. An empty
							// pick changes nothing and skips the redraw.
							questEntityInfo.mEntityInfoWeightMap[entityList[i]] = 1;
						}
						UpdateCurQuestEntityInfo();
					}
				};
				UIManager.Instance.OpenUnique(PanelEnum.SelectMapEntity, onEndEdit, int.MaxValue);
			}
			else if(questEntityInfo.Type == RandomQuestEntityType.EntityData)
			{
				Action<List<string>> onEndEdit = (entityList) =>
				{
					if (entityList.Count > 0)
					{
						for (int i = 0; i < entityList.Count; i++)
						{
							// Same as above for entity data IDs: each pick sets weight 1,
							// overwriting any earlier weight.
							questEntityInfo.mEntityDataWeightMap[entityList[i]] = 1;
						}
						UpdateCurQuestEntityInfo();
					}
				};
				UIManager.Instance.OpenUnique(PanelEnum.SelectMapEntityData, onEndEdit, int.MaxValue);
			}
		}
	}

	/// <summary>
	/// One row per trigger entry, showing the trigger's ID and name as read from TriggerModel for
	/// the stored ID. Rows capture their index, so removal rebuilds the list.
	/// </summary>
	private void UpdateTriggerList()
	{
		mTriggerItemList.Clear();
		if (mCurQuest != null)
		{
			for (int i = 0; i < mCurQuest.TriggerList.Count; i++)
			{
				int idx = i;
				RandomQuestTriggerInfo triggerInfo = mCurQuest.TriggerList[idx];
				string triggerID=triggerInfo.TriggerID;
				Trigger trigger = TriggerModel.Instance.GetTrigger(triggerID);
				Transform trans = mTriggerItemList.InstantiateItem();
				TransformContainer triggerItemUI = mContainer[trans];

				triggerItemUI["TriggerIDText"].Text.text = trigger.ID;
				triggerItemUI["TriggerNameText"].Text.text = trigger.TriggerName;

				// Opens the trigger editor on the stored ID; the returned ID replaces the entry's
				// trigger and the whole list is rebuilt to show the new name.
				triggerItemUI["EditBtn"].SetButtonOnClick(() =>
				{
					Action<string> OnEndEdit = (selectedTriggerID) =>
					{
						triggerInfo.TriggerID = selectedTriggerID;
						UpdateTriggerList();
					};
					UIManager.Instance.OpenUnique(PanelEnum.TriggerEditor, OnEndEdit, triggerID);
				});
				// The listener is cleared before isOn is synced, so the initial sync does not
				// write into the entry.
				triggerItemUI["AutoRegisterToggle"].SetToggleOnValueChanged(null);
				triggerItemUI["AutoRegisterToggle"].Toggle.isOn = triggerInfo.AutoRegister;
				triggerItemUI["AutoRegisterToggle"].SetToggleOnValueChanged((isOn) => {
					triggerInfo.AutoRegister = isOn;
				});
				triggerItemUI["RemoveTriggerBtn"].SetButtonOnClick(() =>
				{
					mCurQuest.TriggerList.RemoveAt(idx);
					UpdateTriggerList();
				});
			}
		}
	}

	/// <summary>
	/// Appends an entry for the trigger chosen in the editor, with AutoRegister off.
	/// </summary>
	private void OnAddTriggerBtnClick()
	{
		if(mCurQuest != null)
		{
			Action<string> OnEndEdit = (selectedTriggerID) =>
			{
				RandomQuestTriggerInfo triggerInfo = new RandomQuestTriggerInfo();
				triggerInfo.TriggerID = selectedTriggerID;
				triggerInfo.AutoRegister = false;
				mCurQuest.TriggerList.Add(triggerInfo);
				UpdateTriggerList();
			};
			UIManager.Instance.OpenUnique(PanelEnum.TriggerEditor, OnEndEdit);
		}
	}

	/// <summary>
	/// One row per random item, labelled with a prefix and the index; removal by index rebuilds the
	/// list. After the rebuild the selection returns to the first item and its detail is redrawn.
	/// </summary>
	public void UpdateRandomItemList()
	{
		mRandomItemList.Clear();
		if (mCurQuest != null)
		{
			for (int i = 0; i < mCurQuest.RandomItemList.Count; i++)
			{
				int idx = i;
				RandomQuestItemInfo randomItemInfo = mCurQuest.RandomItemList[i];
				Transform trans = mRandomItemList.InstantiateItem();
				TransformContainer randomItemUI = mContainer[trans];
				randomItemUI["IdxText"].Text.text = "物品"+i.ToString();
				randomItemUI["DeleteBtn"].SetButtonOnClick(() => {
					mCurQuest.RandomItemList.RemoveAt(idx);
					UpdateRandomItemList();
				});

				randomItemUI["Toggle"].SetToggleOnValueChanged((isOn) =>
				{
					if(isOn)
					{
						mCurRandomItemIdx = idx;
						UpdateRandomItemInfo();
					}
				});
			}
		}
		mCurRandomItemIdx = 0;
		UpdateRandomItemInfo();
	}

	/// <summary>
	/// The model builds and appends the new entry; the list is then rebuilt, which selects the
	/// first item.
	/// </summary>
	public void OnAddRandomItemBtn()
	{
		if (mCurQuest != null)
		{
			RandomQuestModel.Instance.AddRandomItem(mCurQuest);
			// 刷新界面
			UpdateRandomItemList();
		}
	}

	/// <summary>
	/// Clears the weight rows and, when the selected index is in range, fills the place type,
	/// index, amount fields and weight rows. With an empty list only the weight rows are cleared;
	/// the fields keep their previous text.
	/// </summary>
	public void UpdateRandomItemInfo()
	{
		mItemWeightItemList.Clear();
		if (mCurQuest.RandomItemList.Count>mCurRandomItemIdx)
		{
			RandomQuestItemInfo randomItemInfo = mCurQuest.RandomItemList[mCurRandomItemIdx];
			// Listeners are removed before setting the value so this programmatic change does not
			// call OnItemPlaceTypeDropdownValueChanged, which would call this method again.
			mItemPlaceTypeDropdown.onValueChanged.RemoveAllListeners();
			mItemPlaceTypeDropdown.value = (int)randomItemInfo.PlaceType;
			mItemPlaceTypeDropdown.onValueChanged.AddListener(OnItemPlaceTypeDropdownValueChanged);
			mContainer["PlaceTypeRoot"].TabGroup.Switch((int)randomItemInfo.PlaceType);
			// Assigning text does not raise onEndEdit, so filling these fields writes nothing back
			// to the entry.
			mPlaceEntityIdxInputField.text = randomItemInfo.PlaceEntityIdx.ToString();
			mPlaceMapRegionIdxInputField.text = randomItemInfo.PlaceMapRegionIdx.ToString();
			mMinAmountInputField.text = randomItemInfo.MinAmount.ToString();
			mMaxAmountInputField.text = randomItemInfo.MaxAmount.ToString();

			foreach (var item in randomItemInfo.ItemWeightMap)
			{
				string itemInfoID = item.Key;
				Transform trans = mItemWeightItemList.InstantiateItem();
				TransformContainer weightUI = mContainer[trans];
				weightUI["IDText"].Text.text = itemInfoID;
				ItemInfo itemInfo = ItemModel.Instance.GetItemInfoByID(itemInfoID);
				weightUI["NameText"].Text.text = itemInfo.GetName();
				// Deletes this item's weight from the entry's map and redraws the detail.
				weightUI["DeleteBtn"].SetButtonOnClick(() => {
					randomItemInfo.ItemWeightMap.Remove(itemInfoID);
					UpdateRandomItemInfo();
				});
				weightUI["WeightInputField"].InputField.text = item.Value.ToString();
				weightUI["WeightInputField"].SetInputFieldOnEndEdit((content) =>
				{
					if (int.TryParse(content, out int weight))
					{
						randomItemInfo.ItemWeightMap[itemInfoID] = weight;
					}
				});
			}
		}
	}

	/// <summary>
	/// Opens the item selector with the classified item map. A picked ID that is already present
	/// keeps its current weight; a new one starts at weight 1.
	/// </summary>
	public void OnAddItemWeightBtn()
	{
		if (mCurQuest != null && mCurRandomItemIdx < mCurQuest.RandomItemList.Count)
		{
			RandomQuestItemInfo randomItemInfo = mCurQuest.RandomItemList[mCurRandomItemIdx];
			Action<string> onEndEdit = (id) =>
			{
				if (!randomItemInfo.ItemWeightMap.ContainsKey(id))
				{
					randomItemInfo.ItemWeightMap[id] = 1;
					UpdateRandomItemInfo();
				}
			};
			UIManager.Instance.OpenUnique(PanelEnum.SelectItemInfo, mItemInfoMap, onEndEdit);
		}
	}

	/// <summary>
	/// Empties the selected entry's weight map and redraws.
	/// </summary>
	public void OnClearItemWeightBtn()
	{
		if (mCurQuest != null && mCurRandomItemIdx < mCurQuest.RandomItemList.Count)
		{
			RandomQuestItemInfo randomItemInfo = mCurQuest.RandomItemList[mCurRandomItemIdx];
			randomItemInfo.ItemWeightMap.Clear();
			UpdateRandomItemInfo();
		}
	}

	public void OnCopyItemWeightBtn()
	{
		if (mCurQuest != null && mCurRandomItemIdx < mCurQuest.RandomItemList.Count)
		{
			RandomQuestItemInfo randomItemInfo = mCurQuest.RandomItemList[mCurRandomItemIdx];
			// Deep-cloned so that later edits to this entry do not change what Paste inserts.
			mItemClipBoard = randomItemInfo.ItemWeightMap.CloneObject(true);
			UpdateRandomItemInfo();
		}
	}

	public void OnPasteItemWeightBtn()
	{
		if (mCurQuest != null && mCurRandomItemIdx < mCurQuest.RandomItemList.Count)
		{
			RandomQuestItemInfo randomItemInfo = mCurQuest.RandomItemList[mCurRandomItemIdx];
			// Merges rather than replaces: clipboard keys overwrite matching keys and other keys
			// stay, so {a:2, b:3} pasted with {a:5} becomes {a:5, b:3}.
			foreach (KeyValuePair<string,int> item in mItemClipBoard)
			{
				randomItemInfo.ItemWeightMap[item.Key] = item.Value;
			}
			UpdateRandomItemInfo();
		}
	}

	public void OnMinAmountEndEdit()
	{
		if (mCurQuest != null && mCurRandomItemIdx<mCurQuest.RandomItemList.Count)
		{
			RandomQuestItemInfo randomItemInfo = mCurQuest.RandomItemList[mCurRandomItemIdx];
			// Empty text or a value below 1 is rewritten as 1 before storing; "0" and "-3" both
			// end as 1, while "7" is stored as 7.
			if (mMinAmountInputField.text.Length == 0 || int.Parse(mMinAmountInputField.text) < 1)
			{
				mMinAmountInputField.text = "1";
			}
			randomItemInfo.MinAmount = int.Parse(mMinAmountInputField.text);
		}
	}

	public void OnMaxAmountEndEdit()
	{
		if (mCurQuest != null && mCurRandomItemIdx < mCurQuest.RandomItemList.Count)
		{
			RandomQuestItemInfo randomItemInfo = mCurQuest.RandomItemList[mCurRandomItemIdx];
			// Same rule as the minimum: empty or below 1 becomes 1 in both the field and the
			// entry.
			if (mMaxAmountInputField.text.Length == 0 || int.Parse(mMaxAmountInputField.text) < 1)
			{
				mMaxAmountInputField.text = "1";
			}
			randomItemInfo.MaxAmount = int.Parse(mMaxAmountInputField.text);
		}
	}

	/// <summary>
	/// Stores the new place type and redraws, which switches the visible place tab.
	/// </summary>
	private void OnItemPlaceTypeDropdownValueChanged(int index)
	{
		if (mCurQuest != null && mCurRandomItemIdx < mCurQuest.RandomItemList.Count)
		{
			mCurQuest.RandomItemList[mCurRandomItemIdx].PlaceType = (RandomQuestItemPlaceType)index;
			UpdateRandomItemInfo();
		}
	}

	/// <summary>
	/// Stores the typed entity index on the selected item; non-integer text is ignored.
	/// </summary>
	private void OnPlaceEntityIdxInputFieldEndEdit(string content)
	{
		if (mCurQuest != null && mCurRandomItemIdx < mCurQuest.RandomItemList.Count)
		{
			RandomQuestItemInfo randomItemInfo = mCurQuest.RandomItemList[mCurRandomItemIdx];
			if (int.TryParse(content, out int entityIdx))
			{
				randomItemInfo.PlaceEntityIdx = entityIdx;
			}
		}
	}

	/// <summary>
	/// Stores the typed map-region index on the selected item; non-integer text is ignored.
	/// </summary>
	private void OnPlaceMapRegionIdxInputFieldEndEdit(string content)
	{
		if (mCurQuest != null && mCurRandomItemIdx < mCurQuest.RandomItemList.Count)
		{
			RandomQuestItemInfo randomItemInfo = mCurQuest.RandomItemList[mCurRandomItemIdx];
			if (int.TryParse(content, out int mapIdx))
			{
				randomItemInfo.PlaceMapRegionIdx = mapIdx;
			}
		}
	}

	/// <summary>
	/// One row per map-region entry, labelled with a prefix and the index; removal by index
	/// rebuilds. After the rebuild the selection returns to the first entry and its detail is
	/// redrawn.
	/// </summary>
	public void UpdateQuestMapRegionItemList()
	{
		mQuestMapRegionItemList.Clear();
		if (mCurQuest != null)
		{
			for (int i = 0; i < mCurQuest.MapRegionList.Count; i++)
			{
				int idx = i;
				Transform trans = mQuestMapRegionItemList.InstantiateItem();
				TransformContainer questMapRegionUI = mContainer[trans];
				RandomQuestMapRegion questMapRegion = mCurQuest.MapRegionList[i];
				questMapRegionUI["IdxText"].Text.text = "位置" + i.ToString();
				questMapRegionUI["DeleteBtn"].SetButtonOnClick(() => {
					mCurQuest.MapRegionList.RemoveAt(idx);
					UpdateQuestMapRegionItemList();
				});

				questMapRegionUI["Toggle"].SetToggleOnValueChanged((isOn) =>
				{
					if (isOn)
					{
						mCurQuestMapRegionIdx = idx;
						UpdateCurMapRegionInfo();
					}
				});
			}
		}
		mCurQuestMapRegionIdx = 0;
		UpdateCurMapRegionInfo();
	}

	/// <summary>
	/// The model builds and appends the new entry, then the list is rebuilt.
	/// </summary>
	public void OnAddQuestMapRegionBtn()
	{
		if (mCurQuest != null)
		{
			RandomQuestModel.Instance.AddMapRegion(mCurQuest);
			UpdateQuestMapRegionItemList();
		}
	}

	/// <summary>
	/// Clears the weight rows and, when the selected index is in range, sets the type dropdown and
	/// tab, the entity index and one row per weighted region. The row ID reads MapID-RegionID and
	/// the name combines the map and region names.
	/// </summary>
	public void UpdateCurMapRegionInfo()
	{
		mMapRegionWeightItemList.Clear();
		if (mCurQuest.MapRegionList.Count > mCurQuestMapRegionIdx)
		{
			RandomQuestMapRegion questMapRegion = mCurQuest.MapRegionList[mCurQuestMapRegionIdx];
			// Listeners are removed before setting the value so this change does not call
			// OnMapRegionTypeDropdownValueChanged and redraw again.
			mMapRegionTypeDropdown.onValueChanged.RemoveAllListeners();
			mMapRegionTypeDropdown.value = (int)questMapRegion.Type;
			mMapRegionTypeDropdown.onValueChanged.AddListener(OnMapRegionTypeDropdownValueChanged);
			mContainer["MapRegionInfoRoot"].Switch((int)questMapRegion.Type);
			mRegionEntityIdxInputField.text = questMapRegion.EntityIdx.ToString();

			for (int i = 0; i < questMapRegion.MapRegionWeightList.Count; i++)
			{
				MapRegion mapRegion = questMapRegion.MapRegionWeightList[i];
				Transform trans = mMapRegionWeightItemList.InstantiateItem();
				TransformContainer weightUI = mContainer[trans];
				weightUI["IDText"].Text.text = mapRegion.MapID + "-" + mapRegion.RegionID;
				MapInfo mapInfo = MapModel.Instance.GetMapInfo(mapRegion.MapID);
				RegionInfo regionInfo = MapModel.Instance.GetRegionInfo(mapRegion.MapID, mapRegion.RegionID);
				weightUI["NameText"].Text.text = mapInfo.GetName() + "-" + regionInfo.GetName();
				weightUI["DeleteBtn"].SetButtonOnClick(() => {
					// Deletes the first list entry equal to this row's region, then redraws.
					questMapRegion.MapRegionWeightList.Remove(mapRegion);
					UpdateCurMapRegionInfo();
				});
				weightUI["WeightInputField"].InputField.text = mapRegion.Weight.ToString();
				weightUI["WeightInputField"].SetInputFieldOnEndEdit((content) =>
				{
					if (int.TryParse(content, out int weight))
					{
						// Writes the weight straight into the region object held in the list.
						mapRegion.Weight = weight;
					}
				});
			}
		}
	}

	/// <summary>
	/// Selected regions are appended as they come, so a region picked again becomes a second entry
	/// with its own weight.
	/// </summary>
	public void OnAddMapRegionWeightBtn()
	{
		if (mCurQuest != null && mCurQuestMapRegionIdx < mCurQuest.MapRegionList.Count)
		{
			RandomQuestMapRegion mapRegion = mCurQuest.MapRegionList[mCurQuestMapRegionIdx];
			Action<List<MapRegion>> onEndEdit = (mapRegionList) =>
			{
				mapRegion.MapRegionWeightList.AddRange(mapRegionList);
				UpdateCurMapRegionInfo();
			};
			string startMapID = string.Empty;
			string startRegionID = string.Empty;
			foreach (var item in MapModel.Instance.GetAllMapDatas())
			{
				startMapID = item.Key;
				startRegionID = item.Value.StartRegionID;
				break;
			}
			UIManager.Instance.OpenUnique(PanelEnum.SelectRegions, onEndEdit, int.MaxValue);
		}
	}

	public void OnClearMapRegionWeightBtn()
	{
		if (mCurQuest != null && mCurQuestMapRegionIdx < mCurQuest.MapRegionList.Count)
		{
			RandomQuestMapRegion mapRegion = mCurQuest.MapRegionList[mCurQuestMapRegionIdx];
			// Empties the selected entry's weighted region list and redraws.
			mapRegion.MapRegionWeightList.Clear();
			UpdateCurMapRegionInfo();
		}
	}

	public void OnCopyMapRegionWeightBtn()
	{
		if (mCurQuest != null && mCurQuestMapRegionIdx < mCurQuest.MapRegionList.Count)
		{
			RandomQuestMapRegion mapRegion = mCurQuest.MapRegionList[mCurQuestMapRegionIdx];
			// Deep-cloned so later edits to these regions do not alter the clipboard.
			mMapRegionClipboard = mapRegion.MapRegionWeightList.CloneObject(true);
			UpdateCurMapRegionInfo();
		}
	}

	public void OnPasteMapRegionWeightBtn()
	{
		if (mCurQuest != null && mCurQuestMapRegionIdx < mCurQuest.MapRegionList.Count)
		{
			RandomQuestMapRegion mapRegion = mCurQuest.MapRegionList[mCurQuestMapRegionIdx];
			// Paste appends a copy of the clipboard regions, so pasting twice adds the same regions
			// twice, each entry its own.
			mapRegion.MapRegionWeightList.AddRange(mMapRegionClipboard.CloneObject(true));
			UpdateCurMapRegionInfo();
		}
	}

	/// <summary>
	/// Stores the new region type and redraws, which switches the visible type tab.
	/// </summary>
	private void OnMapRegionTypeDropdownValueChanged(int index)
	{
		if (mCurQuest!=null && mCurQuestMapRegionIdx<mCurQuest.MapRegionList.Count)
		{
			mCurQuest.MapRegionList[mCurQuestMapRegionIdx].Type = (RandomQuestMapRegionType)index;
			UpdateCurMapRegionInfo();
		}
	}

	/// <summary>
	/// Stores the typed entity index on the selected region entry; non-integer text is ignored.
	/// </summary>
	private void OnRegionEntityIdxInputFieldEndEdit(string content)
	{
		if (mCurQuest != null && mCurQuestMapRegionIdx < mCurQuest.MapRegionList.Count)
		{
			RandomQuestMapRegion questMapRegion = mCurQuest.MapRegionList[mCurQuestMapRegionIdx];
			if (int.TryParse(content, out int entityIdx))
			{
				questMapRegion.EntityIdx = entityIdx;
			}
		}
	}

	/// <summary>
	/// Builds one editable row per quest stage, binding its name, index fields, interaction type,
	/// end and repeat flags, rewards and message list. Each row captures stageIndex and that
	/// stage's language data, so removing a stage rebuilds every row.
	/// </summary>
	private void UpdateStageItemList()
	{
		mStageItemList.Clear();
		for (int i = 0; i < mCurQuest.QuestStages.Count; i++)
		{
			int stageIndex = i;
			RandomQuestStage questStage = mCurQuest.QuestStages[i];
			LanguageData languageData = mCurQuest.GetStageLanguageData(i);
			Transform trans = mStageItemList.InstantiateItem();
			TransformContainer stageUI = mContainer[trans];

			stageUI["StageName"].TextMeshProUGUI.text = questStage.Name;
			// Edits the name through the string editor and updates only this row's label, without
			// a rebuild.
			stageUI["NameBtn"].SetButtonOnClick(() => {
				Action<string> OnEndEdit = (value) =>
				{
					questStage.Name = value;
					stageUI["StageName"].TextMeshProUGUI.text = value;
				};
				UIManager.Instance.OpenUnique(PanelEnum.EditorString, questStage.Name, OnEndEdit);
			});

			stageUI["PreStageInputField"].TMP_InputField.text = questStage.PreStage.ToString();
			// Each index field below follows the same rule: integer text is stored on the stage
			// and anything else is ignored.
			stageUI["PreStageInputField"].SetTMPInputFieldOnEndEdit((content) =>
			{
				if (int.TryParse(content, out int index))
				{
					questStage.PreStage = index;
				}
			});

			stageUI["EntityIdxInputField"].TMP_InputField.text = questStage.EntityIdx.ToString();
			stageUI["EntityIdxInputField"].SetTMPInputFieldOnEndEdit((content) =>
			{
				if (int.TryParse(content, out int entityIdx))
				{
					questStage.EntityIdx = entityIdx;
				}
			});

			stageUI["ItemIdxInputField"].TMP_InputField.text = questStage.ItemIdx.ToString();
			stageUI["ItemIdxInputField"].SetTMPInputFieldOnEndEdit((content) =>
			{
				if (int.TryParse(content, out int itemIdx))
				{
					questStage.ItemIdx = itemIdx;
				}
			});

			stageUI["TriggerIdxInputField"].TMP_InputField.text = questStage.EventTriggerIdx.ToString();
			stageUI["TriggerIdxInputField"].SetTMPInputFieldOnEndEdit((content) =>
			{
				if (int.TryParse(content, out int eventTriggerIdx))
				{
					questStage.EventTriggerIdx = eventTriggerIdx;
				}
			});

			stageUI["FinishTriggerIdxInputField"].TMP_InputField.text = questStage.FinishTriggerIdx.ToString();
			stageUI["FinishTriggerIdxInputField"].SetTMPInputFieldOnEndEdit((content) =>
			{
				if (int.TryParse(content, out int finishTriggerIdx))
				{
					questStage.FinishTriggerIdx = finishTriggerIdx;
				}
			});


			stageUI["DynamicTriggerIdxInputField"].TMP_InputField.text = questStage.DynamicTriggerIdx.ToString();
			stageUI["DynamicTriggerIdxInputField"].SetTMPInputFieldOnEndEdit((content) =>
			{
				if (int.TryParse(content, out int dynamicTriggerIdx))
				{
					questStage.DynamicTriggerIdx = dynamicTriggerIdx;
				}
			});

			TMP_Dropdown dropdown = stageUI["TypeDropdown"].TMP_Dropdown;
			// Options are cleared and listeners removed before the value is set, so the initial
			// selection does not write into the stage.
			dropdown.ClearOptions();
			dropdown.onValueChanged.RemoveAllListeners();
			List<string> typeNameList = new List<string>();
			for (RandomQuestInteractionType type = RandomQuestInteractionType.Talk; type < RandomQuestInteractionType.Count; ++type)
			{
				typeNameList.Add(type.ToChinese());
			}
			dropdown.AddOptions(typeNameList);
			dropdown.value = (int)questStage.InteractionType;
			dropdown.onValueChanged.AddListener((value) => {
				questStage.InteractionType = (RandomQuestInteractionType)value;
			});

			// The listener is bound before isOn is synced; the sync can only write the stage's own
			// value back, so nothing changes.
			stageUI["EndToggle"].SetToggleOnValueChanged((isOn) => {
				questStage.EndStage = isOn;
			});
			stageUI["EndToggle"].Toggle.isOn = questStage.EndStage;

			stageUI["RepeatToggle"].SetToggleOnValueChanged((isOn) => {
				questStage.Repeat = isOn;
			});
			stageUI["RepeatToggle"].Toggle.isOn = questStage.Repeat;

			stageUI["RewardItemIdxInputField"].TMP_InputField.text = questStage.RewardItemIdx.ToString();
			stageUI["RewardItemIdxInputField"].SetTMPInputFieldOnEndEdit((content) =>
			{
				if (int.TryParse(content, out int rewardItemIdx))
				{
					questStage.RewardItemIdx = rewardItemIdx;
				}
			});

			stageUI["PrestigeInputField"].TMP_InputField.text = questStage.Prestige.ToString();
			stageUI["PrestigeInputField"].SetTMPInputFieldOnEndEdit((content) =>
			{
				if (int.TryParse(content, out int prestige))
				{
					questStage.Prestige = prestige;
				}
			});

			stageUI["FavorInputField"].TMP_InputField.text = questStage.Favor.ToString();
			stageUI["FavorInputField"].SetTMPInputFieldOnEndEdit((content) =>
			{
				if (int.TryParse(content, out int favor))
				{
					questStage.Favor = favor;
				}
			});

			UpdateMessageList(stageUI["MsgList"].ItemList, stageIndex);

			// Creates the message list when missing, then adds a message with one text variant
			// under the smallest integer key not yet used in the stage's language map; with "0",
			// "1" and "3" taken the new key is "2". The key is stored as its own placeholder text
			// with weight 1.
			stageUI["AddMsgBtn"].SetButtonOnClick(() => {
				if (questStage.MessageList == null)
				{
					questStage.MessageList = new List<RandomStageMessage>();
				}
				RandomStageMessage stageMessage = new RandomStageMessage();
				stageMessage.TextWeightMap = new Dictionary<string, int>();
				questStage.MessageList.Add(stageMessage);
				for (int j = 0; j < int.MaxValue; ++j)
				{
					string key = j.ToString();
					if (!languageData.Map.ContainsKey(key))
					{
						languageData.Map[key] = key;
						stageMessage.TextWeightMap[key] = 1;
						break;
					}
				}
				UpdateMessageList(stageUI["MsgList"].ItemList, stageIndex);
			});

			stageUI["RemoveStageBtn"].SetButtonOnClick(() =>
			{
				// After removal, language ChildMap entries are shifted down one slot so keys keep
				// matching stage positions; with 4 stages and stage 1 removed, "1" takes "2", "2"
				// takes "3", and "3" is deleted.
				mCurQuest.QuestStages.RemoveAt(stageIndex);
				for (int j = stageIndex; j < mCurQuest.QuestStages.Count; ++j)
				{
					mCurQuest.GetLanguageData().ChildMap[j.ToString()] = mCurQuest.GetLanguageData().ChildMap[(j + 1).ToString()];
				}
				mCurQuest.GetLanguageData().ChildMap.Remove(mCurQuest.QuestStages.Count.ToString());
				UpdateStageItemList();
			});
		}
	}

	/// <summary>
	/// Rebuilds one stage's messages into the given list; a stage whose MessageList is null shows
	/// none. Each message lists its text variants with weights, and editing a variant opens the
	/// language editor at the path stage index/key, such as "2/0".
	/// </summary>
	private void UpdateMessageList(ItemList msgList, int stageIdx)
	{
		msgList.Init();
		RandomQuestStage questStage = mCurQuest.QuestStages[stageIdx];
		if (questStage.MessageList == null)
		{
			return;
		}
		LanguageData languageData = mCurQuest.GetStageLanguageData(stageIdx);
		for (int i = 0; i < questStage.MessageList.Count; i++)
		{
			int index = i;

			Transform trans = msgList.InstantiateItem();
			TransformContainer messageRoot = mContainer[trans];
			messageRoot["MsgIdxText"].Text.text = i.ToString();
			RandomStageMessage stageMessage = questStage.MessageList[i];
			// Each message row holds its own nested list of text variants, rebuilt here from
			// TextWeightMap.
			messageRoot.ItemList.Init();

			bool isFirst = true;
			foreach (var data in stageMessage.TextWeightMap)
			{
				string key = data.Key;
				Transform textTrans = messageRoot.ItemList.InstantiateItem();
				TransformContainer textUI = messageRoot[textTrans];

				textUI["Msg"].TextMeshProUGUI.text = mCurQuest.GetStageMsgText(stageIdx, key);
				textUI.SetButtonOnClick(()=> {
					Action<string> OnEndEdit = (newpath) =>
					{
						textUI["Msg"].TextMeshProUGUI.text = mCurQuest.GetStageMsgText(stageIdx, key);
					};
					string langataPath = $"{stageIdx}/{key}";
					UIManager.Instance.OpenUnique(PanelEnum.EditorLanguageData, LocalizationType.RandomQuest, mCurQuestID, OnEndEdit, langataPath);
				});
				textUI["WeightInputField"].InputField.text = data.Value.ToString();
				textUI["WeightInputField"].SetInputFieldOnEndEdit((content) => {
					if (int.TryParse(content, out int weight))
					{
						stageMessage.TextWeightMap[key] = weight;
					}
				});

				// The first variant in the map's enumeration order has no remove button; the
				// others delete both their weight entry and their key in the stage language map.
				if (isFirst)
				{
					textUI["RemoveTextWeightBtn"].Active = false;
				}
				else
				{
					textUI["RemoveTextWeightBtn"].Active = true;
					textUI["RemoveTextWeightBtn"].SetButtonOnClick(() => {
						stageMessage.TextWeightMap.Remove(key);
						languageData.Map.Remove(key);

						UpdateMessageList(msgList, stageIdx);
					});
				}
				isFirst = false;
			}

			// Uses the same smallest-free-key search as adding a message; the search checks the
			// whole stage language map, so keys stay unique across all messages of a stage.
			messageRoot["AddTextWeightBtn"].SetButtonOnClick(() => {
				for (int j = 0; j < int.MaxValue; ++j)
				{
					string key = j.ToString();
					if (!languageData.Map.ContainsKey(key))
					{
						languageData.Map[key] = key;
						stageMessage.TextWeightMap[key] = 1;
						break;
					}
				}
				UpdateMessageList(msgList, stageIdx);
			});

			// Removes every variant's text from the quest before dropping the message; when the
			// last message goes, MessageList becomes null, and adding a message later recreates
			// it.
			messageRoot["RemoveMsgBtn"].SetButtonOnClick(() => {
				foreach (var data in stageMessage.TextWeightMap)
				{
					mCurQuest.RemoveStageMsgText(stageIdx, data.Key);
				}

				questStage.MessageList.RemoveAt(index);
				if (questStage.MessageList.Count == 0)
				{
					questStage.MessageList = null;
				}
				UpdateMessageList(msgList, stageIdx);
			});
		}
	}

	/// <summary>
	/// The model appends the new stage and every stage row is rebuilt.
	/// </summary>
	private void AddStageItemBtn()
	{
		if (mCurQuest != null)
		{
			RandomQuestModel.Instance.AddStage(mCurQuest);
			UpdateStageItemList();
		}
	}


	/// <summary>
	/// Maps each quest ID to its row container; UpdateQuestList rebuilds it and OnEditIDBtn moves
	/// an entry to its new key.
	/// </summary>
	private Dictionary<string, TransformContainer> mQuestUIMap = new Dictionary<string, TransformContainer>();

}
