/*
 * Tracks one production building's workers and its ordered queue of pending products, and advances
 * their work every game tick. UpdateStates adds game time for each worker and, once a full unit
 * has built up, calls Working. Working either adds progress toward the worker's current recipe and
 * finishes it with a success-or-failure roll, or asks TryProduce to pick the next queue entry.
 * Workers with nothing to make are removed after the loop. DispatchedChrMap holds each worker's
 * progress and can outlive the worker's place in WorkerChrList.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProduceData
{
	public int ID;
	public Dictionary<int, ProduceWorkData> DispatchedChrMap;
	public List<PendingProduct> ProductList;
	public List<int> WorkerChrList;

	/// <summary>
	/// Unschedules every listed worker and empties the list, but leaves DispatchedChrMap untouched,
	/// so each worker's recipe and progress survive.
	/// </summary>
	public void StopWork()
	{
		for (int i = 0; i < WorkerChrList.Count; i++)
		{
			int chrID = WorkerChrList[i];
			CharacterModel.Instance.UnScheduleChr(chrID);
		}
		WorkerChrList.Clear();
	}

	/// <summary>
	/// Returns null when the character has no entry in DispatchedChrMap.
	/// </summary>
	public ProduceWorkData GetWorkerData(int chrID)
	{
		ProduceWorkData workData;
		DispatchedChrMap.TryGetValue(chrID, out workData);
		return workData;
	}

	/// <summary>
	/// Walks ProductList from the front, so list order is priority, and takes the first entry that
	/// has amount left or repeats and passes the material, skill-level and BuildingHasDecoration
	/// checks. With [A: amount 0, not repeating; B: repeating], A is skipped and B starts with its
	/// amount unchanged. Returns false and changes nothing when no entry qualifies.
	/// </summary>
	public bool TryProduce(int chrID)
	{
		var success = false;
		if (ProductList.Count > 0)
		{
			for (int i = 0; i < ProductList.Count; i++)
			{
				var pendingProduct = ProductList[i];
				if (pendingProduct.PlannedAmount <= 0 && pendingProduct.Repeat == false)
				{
					continue;
				}

				if (!ItemModel.Instance.CheckRecipeMaterial(pendingProduct.RecipeID))
				{
					continue;
				}

				var chrData = CharacterModel.Instance.GetChrByID(chrID);
				if (chrData == null)
				{
					continue;
				}

				var recipeInfo = RecipeModel.Instance.GetRecipeInfoByID(pendingProduct.RecipeID);
				var recipeTypeInfo = RecipeModel.Instance.GetRecipeTypeInfo(recipeInfo.RecipeType);
				var skillData = chrData.GetSkillData(recipeTypeInfo.Skill);
				if (skillData.Level < recipeInfo.RequiredSkillLevel)
				{
					continue;
				}

				if (!RecipeModel.Instance.BuildingHasDecoration(ID, pendingProduct.RecipeID))
				{
					continue;
				}

				var workData = GetWorkerData(chrID);
				// Progress restarts from zero for the chosen recipe, and a non-repeating entry
				// gives up one planned unit.
				workData.CurrentWorkAmount = 0;
				workData.RecipeID = pendingProduct.RecipeID;
				if (pendingProduct.Repeat == false)
				{
					pendingProduct.PlannedAmount--;
				}
				ItemModel.Instance.SynthetizeItem(pendingProduct.RecipeID, 1);
				CF.Events.EventDispatcher.Broadcast("Produce.UpdateProductList", ID);
				success = true;
				break;
			}
		}
		return success;
	}

	/// <summary>
	/// Called from UpdateStates before CheckTime is reset, so progress scales with the elapsed
	/// time. Speed 2 and CheckTime 1.2 add 2.4 per call; with WorkToMake 10 the fifth call reaches
	/// 12 and completes, and the reset discards the extra 2. The recipe type here comes from the
	/// building, not from the recipe as in TryProduce.
	/// </summary>
	void Working(int chrID)
	{
		var workData = GetWorkerData(chrID);
		var buildingData = BuildingModel.Instance.GetBuildingDataByID(ID);
		var buildingInfo = BuildingModel.Instance.GetBuildingInfoByID(buildingData.InfoID);
		var recipeTypeInfo = RecipeModel.Instance.GetRecipeTypeInfo(buildingInfo.RecipeType);
		var chrData = CharacterModel.Instance.GetChrByID(chrID);
		var skillData = chrData.GetSkillData(recipeTypeInfo.Skill);
		var dispatch = recipeTypeInfo.Dispatch;
		if (workData.RecipeID >= 0)
		{
			var recipeInfo = RecipeModel.Instance.GetRecipeInfoByID(workData.RecipeID);

			workData.CurrentWorkAmount += chrData.GetWorkSpeed(dispatch) * workData.CheckTime;
			var schoolModel = SingletonMonoBehaviour<SchoolModel>.Instance;
			var workerWorkData = schoolModel.GetWorkData(chrID);
			workerWorkData.Progress = workData.CurrentWorkAmount / recipeInfo.WorkToMake;

			//工作量达成，打造出对应物品
			if (workData.CurrentWorkAmount >= recipeInfo.WorkToMake)
			{
				workData.CurrentWorkAmount = 0;
				var itemInfoID = recipeInfo.ItemInfoID;
				var itemModel = ItemModel.Instance;
				var itemInfo = itemModel.GetItemInfoByID(itemInfoID);
				// Succeeds when the roll exceeds FailRate at the worker's skill level, so a rate
				// of 0.2 succeeds about 80% of the time.
				if (UnityEngine.Random.value > recipeTypeInfo.FailRate[skillData.Level])
				{
					var productCount = recipeInfo.Amount + (int)TechnologyModel.Instance.GetValue(recipeTypeInfo.TechValueProductCount);
					itemModel.CreateItemInInventory(itemInfoID, productCount);
					var text = LocalizationManager.Instance.Format(recipeTypeInfo.FinishText,
																		chrData.GetName(),
																		itemModel.GetItemNameWithUnitByInfo(itemInfo, productCount));
					RecordModel.Instance.AddRecord(RecordType.School, text);
					chrData.UpdateSkillExp(recipeTypeInfo.Skill, 1);
				}
				else
				{
					var text = LocalizationManager.Instance.Format(recipeTypeInfo.FailedText, chrData.GetName(), itemInfo.GetName());
					RecordModel.Instance.AddRecord(RecordType.School, text);
					if (recipeTypeInfo.FailProductID != null)
					{
						itemModel.CreateItemInInventory(recipeTypeInfo.FailProductID, 1);
					}
					chrData.UpdateSkillExp(recipeTypeInfo.Skill, 1, 0.5f, 0);
				}
				// Clearing the recipe sends this worker's next tick down the TryProduce branch.
				workData.RecipeID = -1;
				CF.Events.EventDispatcher.Broadcast("Character.UpdateDispatch", chrID);
			}
			else
			{
				CF.Events.EventDispatcher.Broadcast("Produce.UpdateWorkerItem", ID, chrID);
			}
		}
		else
		{
			var isMakeProduct = TryProduce(chrID);
			if (isMakeProduct)
			{
				CF.Events.EventDispatcher.Broadcast("Character.UpdateDispatch", chrID);
				CF.Events.EventDispatcher.Broadcast("Produce.UpdateWorkerItem", ID, chrID);
			}
			else
			{
				// Removal waits because UpdateStates is still walking WorkerChrList by index.
				mNeedRemoveChrList.Add(chrID);
			}
		}
	}

	/// <summary>
	/// Reused by every UpdateStates call and cleared at the start of each.
	/// </summary>
	List<int> mNeedRemoveChrList = new List<int>();

	public void UpdateStates()
	{
		mNeedRemoveChrList.Clear();
		for (int i = 0; i < WorkerChrList.Count; i++)
		{
			int chrID = WorkerChrList[i];
			ProduceWorkData workData = GetWorkerData(chrID);
			if (workData != null)
			{
				workData.CheckTime += (float)TimeModel.Instance.DeltaGameTime;
				// Work is checked once per accumulated game-time unit. CheckTime resets even when
				// the dispatch doesn't match, so time spent on another task never counts toward
				// production.
				if (workData.CheckTime >= 1)
				{
					//生产物品
					var buildingData = BuildingModel.Instance.GetBuildingDataByID(ID);
					var buildingInfo = BuildingModel.Instance.GetBuildingInfoByID(buildingData.InfoID);
					DispatchType dispatch = RecipeModel.Instance.GetRecipeTypeInfo(buildingInfo.RecipeType).Dispatch;

					//要求角色做的任务要和对应的派遣类型相同
					var schoolModel = SingletonMonoBehaviour<SchoolModel>.Instance;
					var workDataSchool = schoolModel.GetWorkData(chrID);
					if (workDataSchool != null)
					{
						if (workDataSchool.Dispatch == dispatch)
						{
							Working(chrID);
						}
					}
					else
					{
						UnityEngine.Debug.LogError("ProduceData.updateStates workData is null");
					}
					workData.CheckTime = 0;
				}
			}
			else
			{
				var chrData = CharacterModel.Instance.GetChrByID(chrID);
				if (chrData != null)
				{
					UnityEngine.Debug.LogError("找不到ProduceWorkData,chr:" + chrData.GetName());
				}
				else
				{
					UnityEngine.Debug.LogError("找不到ProduceWorkData,chrID:" + chrID);
				}
			}
		}
		// Each queued worker leaves both the map and the list, so unlike StopWork its progress is
		// dropped.
		if (mNeedRemoveChrList.Count > 0)
		{
			for (int i = 0; i < mNeedRemoveChrList.Count; i++)
			{
				var chrID = mNeedRemoveChrList[i];
				DispatchedChrMap.Remove(chrID);
				WorkerChrList.Remove(chrID);
				CharacterModel.Instance.UnScheduleChr(chrID);
				CF.Events.EventDispatcher.Broadcast("Produce.RemoveChrItem ", ID, chrID);
			}
			CF.Events.EventDispatcher.Broadcast("Building.UpdateBuildingItem", ID);
			CF.Events.EventDispatcher.Broadcast("Produce.UpdateProducingList", ID);
		}
	}

	/// <summary>
	/// New entries go to the back of the queue, at lowest priority, and never repeat.
	/// </summary>
	public void AddProduct(int recipeID, int amount)
	{
		var newPendingProduct = new PendingProduct() { RecipeID = recipeID, PlannedAmount = amount, Repeat = false };
		ProductList.Add(newPendingProduct);
	}

	public void RemoveProduct(int index)
	{
		ProductList.RemoveAt(index);
	}

	/// <summary>
	/// Swaps the entry with the one before it, ignoring index 0 and out-of-range indexes; [A, B, C]
	/// with index 2 becomes [A, C, B].
	/// </summary>
	public void ProductUp(int index)
	{
		if (index <= 0 || ProductList.Count <= index)
		{
			return;
		}
		var theProduct = ProductList[index];
		ProductList.RemoveAt(index);
		ProductList.Insert(index - 1, theProduct);
	}

	/// <summary>
	/// Swaps the entry with the one after it, ignoring the last index; for [A, B, C], index 0 gives
	/// [B, A, C].
	/// </summary>
	public void ProductDown(int index)
	{
		if (index < 0 || ProductList.Count <= index + 1)
		{
			return;
		}
		var theProduct = ProductList[index];
		ProductList.RemoveAt(index);
		ProductList.Insert(index + 1, theProduct);
	}

	/// <summary>
	/// Counts only active workers, which can be fewer than the entries in DispatchedChrMap.
	/// </summary>
	public int GetWorkerCount()
	{
		return WorkerChrList.Count;
	}
}
