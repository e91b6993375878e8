/*
 * Runs escort agencies, stored per building under the building ID as a string, each with a list of
 * selectable orders refreshed every few days and a map of started orders that one character each
 * carries out. AddChrSchedule moves an order from the selectable map to the started map after rank
 * and free-manpower checks, and rolls one possible event whose effect is stored as a delta on
 * distance, cargo value or manpower. Every GameUpdate moves started orders along by distance; on
 * arrival an order pays money, returns its manpower, writes a record and is removed. Game data
 * must be loaded before user data, because the location list and the total event weight both come
 * from it.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Per-level order template: RefreshOrder reads entry j of OrderInfoTable for an order of level
/// j+1, and GetOrderInfo undoes that offset.
/// </summary>
public class OrderInfo
{
	public int Level;
	/// <summary>
	/// Inclusive range for an order's cargo value: RefreshOrder draws from element 0 up to and
	/// including element 1.
	/// </summary>
	public int[] ValueInterval;
	/// <summary>
	/// Manpower an order ties up; it is taken from FreeManPower when the order starts and given
	/// back on arrival.
	/// </summary>
	public int ManPower;
	/// <summary>
	/// Minimum character rank, compared with the character's GetRank in AddChrSchedule.
	/// </summary>
	public int RequiredRank;
}

public class EscortAgencyModel : ModelBase<EscortAgencyModel>, IBuildingModel
{
	private ILogService mLogService;
	/// <summary>
	/// Saved per-building agency state, keyed by the building ID as a string; LoadUserData creates
	/// an empty map when no save exists.
	/// </summary>
	public EscortAgencyUserData mUserData;
	public EscortAgencyGameData mGameData;
	/// <summary>
	/// Keys of DistanceMap, kept as a list so that RefreshOrder can pick a destination by random
	/// index.
	/// </summary>
	private List<string> mLocationList;
	/// <summary>
	/// Four times the sum of all event weights; LoadUserData sets it and CheckOrderEvent draws
	/// below it.
	/// </summary>
	private int mEscortEventTotalWeight;


	#region 初始化

	/// <summary>
	/// Registers this model with BuildingModel under the EscortAgency type and subscribes to the
	/// day, update, save and load events; the data itself arrives later through LoadGameData and
	/// LoadUserData.
	/// </summary>
	public void Init(ILogService logService)
	{
		base.Init();
		mLogService = logService;
		mName = "EscortAgency";
		SingletonMonoBehaviour<BuildingModel>.Instance.AddModel((int)BuildingType.EscortAgency, Instance);

		EventDispatcher.AddListener("Time.OnDayChanged", OnDayChanged);

		EventDispatcher.AddListener("GameUpdate", GameUpdate);
		EventDispatcher.AddListener<int>("SaveGame", Save);
		EventDispatcher.AddListener("LoadGameData", LoadGameData);
		EventDispatcher.AddListener<int>("LoadUserData", LoadUserData);
	}

	public void LoadGameData()
	{
		mGameData = Singleton<DataManager>.Instance.Load<EscortAgencyGameData>(mName, DataType.Game);
		if (mGameData == null)
		{
			mLogService.LogError(mName + "Model 游戏数据加载失败");
			return;
		}
		mLocationList = new List<string>(mGameData.DistanceMap.Keys);
	}

	public void LoadUserData(int index)
	{
		mUserData = Singleton<DataManager>.Instance.Load<EscortAgencyUserData>(mName, DataType.User, index);
		if (mUserData == null)
		{
			mUserData = new EscortAgencyUserData()
			{
				EscortAgencyDataMap = new Dictionary<string, EscortAgencyData>()
			};
		}

		// Summing the weights needs mGameData, so LoadGameData must already have run. Multiplying
		// by four means only a quarter of CheckOrderEvent's draws land on an event: with weights
		// 10 and 30 the total is 160, so a draw of 0 to 9 picks event 0, 10 to 39 picks event 1,
		// and 40 to 159 picks none.
		mEscortEventTotalWeight = 0;
		foreach (EscortEvent escortEvent in mGameData.EventTable)
		{
			mEscortEventTotalWeight += escortEvent.Weight;
		}

		mEscortEventTotalWeight *= 4;
	}


	#endregion


	#region 存取数据

	public void Save(int index)
	{
		Singleton<DataManager>.Instance.Save(mName, mUserData, DataType.User, index);
	}

	#endregion


	#region 核心逻辑

	/// <summary>
	/// Counts days for each agency and regenerates its selectable orders once ElapsedDays reaches
	/// RefreshOrderDays; the counter resets even when a building with no durability skips the
	/// refresh.
	/// </summary>
	public void OnDayChanged()
	{
		foreach (EscortAgencyData escortData in mUserData.EscortAgencyDataMap.Values)
		{
			++escortData.ElapsedDays;
			if (escortData.ElapsedDays >= mGameData.RefreshOrderDays)
			{
				escortData.ElapsedDays = 0;
				BuildingData buildingData =
					SingletonMonoBehaviour<BuildingModel>.Instance.GetBuildingDataByID(escortData.ID);
				if (buildingData.Durability > 0)
				{
					RefreshOrder(escortData);
				}
			}
		}
	}

	/// <summary>
	/// Runs every frame for every agency, including those whose building was destroyed, since
	/// OnBuildingDestroyed leaves started orders in place.
	/// </summary>
	public void GameUpdate()
	{
		foreach (EscortAgencyData escortData in mUserData.EscortAgencyDataMap.Values)
		{
			UpdateStartedOrders(escortData);
		}
	}

	private void CheckOrderEvent(OrderData orderData)
	{
		// Subtracts each weight from the draw until the draw falls below one; a draw past every
		// weight leaves EventTriggered false and all Changed fields untouched.
		int randomNumber = Random.Range(0, mEscortEventTotalWeight);
		for (int i = 0; i < mGameData.EventTable.Length; i++)
		{
			if (randomNumber < mGameData.EventTable[i].Weight)
			{
				orderData.EventIndex = i;
				orderData.EventTriggered = true;
				EscortEvent escortEvent = mGameData.EventTable[i];
				switch (escortEvent.EffectType)
				{
					// Each effect is stored as a delta, not a replacement: distance 100 with ratio
					// 0.2 and amount 5 gives ChangedDistance 25, so the order arrives at 125.
					case EscortEventEffectType.Distance:
						orderData.ChangedDistance =
							(int)((float)orderData.ObjectDistance * escortEvent.EffectRatio + escortEvent.EffectAmount);
						break;
					case EscortEventEffectType.CargoValue:
						orderData.ChangedValue =
							(int)((float)orderData.Value * escortEvent.EffectRatio + escortEvent.EffectAmount);
						break;
					case EscortEventEffectType.ManPower:
						orderData.ChangedManPower =
							(int)((float)orderData.ManPower * escortEvent.EffectRatio + escortEvent.EffectAmount);
						break;
				}

				break;
			}

			randomNumber -= mGameData.EventTable[i].Weight;
		}
	}

	/// <summary>
	/// Advances every started order of one agency and settles those that arrive; settled IDs are
	/// gathered in a pooled list and removed after the loop, because StartedOrderMap can't be
	/// changed while it is being enumerated.
	/// </summary>
	public void UpdateStartedOrders(EscortAgencyData escortAgencyData)
	{
		List<int> removeOrderIDList;
		using (ListPool<int>.Block(out removeOrderIDList))
		{
			foreach (KeyValuePair<int, OrderData> pair in escortAgencyData.StartedOrderMap)
			{
				OrderData orderData = pair.Value;
				orderData.ElapsedTime += SingletonMonoBehaviour<TimeModel>.Instance.DeltaGameTime;
				// Distance only moves once at least one unit of game time has built up, and then
				// by Speed times the whole accumulated amount.
				if (orderData.ElapsedTime >= 1)
				{
					// The quotient before and after the step is rounded to one decimal, so the UI
					// event fires only when that shown value changes: Speed 10 and distance 1400
					// give 0.0972, rounded to 0.1, and a step to 1410 gives 0.0979, still 0.1, so
					// nothing is broadcast.
					float currentTime = orderData.CurrentDistance / orderData.Speed / 1440;
					currentTime = (float)System.Math.Round(currentTime, 1, System.MidpointRounding.AwayFromZero);
					orderData.CurrentDistance += orderData.Speed * orderData.ElapsedTime;
					orderData.ElapsedTime = 0;
					float newTime = orderData.CurrentDistance / orderData.Speed / 1440;
					newTime = (float)System.Math.Round(newTime, 1, System.MidpointRounding.AwayFromZero);
					if (newTime != currentTime)
					{
						EventDispatcher.Broadcast("EscortAgency.UpdateSpentTime", escortAgencyData.ID, pair.Key);
					}

					// Arrival counts the event's distance delta, which can lengthen or shorten the
					// trip.
					if (orderData.CurrentDistance >= orderData.ObjectDistance + orderData.ChangedDistance)
					{
						SingletonMonoBehaviour<CharacterModel>.Instance.UnScheduleChr(orderData.ChrID);
						float ratio =
							SingletonMonoBehaviour<TechnologyModel>.Instance.GetValue("escort_rewardratio");
						// Pay is the cargo value plus its event delta, times the tech reward
						// ratio, plus a distance fee: value 100, delta 0, ratio 1.5 and a fee of 2
						// over 50 units give 150 + 100 = 250.
						int earnedMoney = (int)((orderData.Value + orderData.ChangedValue) * ratio +
						                        mGameData.UnitDistanceCost * orderData.ObjectDistance);
						int actuallyEarnedMoney = earnedMoney;
						// A negative cargo delta, already in earnedMoney through the value, is
						// also subtracted from the amount paid and costs prestige: with delta -40
						// the same order gives 60 × 1.5 + 100 = 190, of which 150 is paid.
						if (orderData.ChangedValue < 0)
						{
							actuallyEarnedMoney += orderData.ChangedValue;
							SingletonMonoBehaviour<SchoolModel>.Instance.ChangePrestige(-mGameData.LostPrestige);
						}

						SingletonMonoBehaviour<ItemModel>.Instance.AddMoney(actuallyEarnedMoney);
						escortAgencyData.TotalMoney += actuallyEarnedMoney;
						// The event's manpower delta comes back with the team and also changes the
						// owned total for good.
						int earnedMenPower = orderData.ManPower + orderData.ChangedManPower;
						escortAgencyData.FreeManPower += earnedMenPower;
						escortAgencyData.OwnedManPower += orderData.ChangedManPower;
						removeOrderIDList.Add(pair.Key);
						EventDispatcher.Broadcast("EscortAgency.RemoveStartedOrderItem", escortAgencyData.ID,
							pair.Key);
						Character chr = SingletonMonoBehaviour<CharacterModel>.Instance.GetChrByID(orderData.ChrID);
						string locationName =
							SingletonMonoBehaviour<MapModel>.Instance.GetMapInfo(orderData.LocationID).GetName();
						string eventText;
						string lostText = string.Empty;
						if (orderData.EventTriggered)
						{
							EscortEvent escortEvent =
								mGameData.EventTable[orderData.EventIndex];
							eventText = Singleton<LocalizationManager>.Instance.GetText(
								escortEvent.TriggeredDescID);
							if (orderData.ChangedValue < 0)
							{
								lostText = Singleton<LocalizationManager>.Instance.Format(
									ConstText.EscortLostText,
									mGameData.LostPrestige, SingletonMonoBehaviour<ItemModel>.Instance.GetMoneyText(
										orderData.ChangedValue));
							}
						}
						else
						{
							eventText = Singleton<LocalizationManager>.Instance.GetText(ConstText.EscortNoEvent);
						}

						// The record shows earnedMoney before the loss is deducted, with the loss
						// given separately in lostText.
						string recordText =
							Singleton<LocalizationManager>.Instance.Format(ConstText.EscortResult,
								chr.GetName(), locationName, eventText,
								SingletonMonoBehaviour<ItemModel>.Instance.GetMoneyText(earnedMoney), lostText);
						SingletonMonoBehaviour<RecordModel>.Instance.AddRecord(RecordType.School, recordText);
					}
				}
			}

			// 移除已经完成的委托
			foreach (int removeOrderID in removeOrderIDList)
			{
				escortAgencyData.StartedOrderMap.Remove(removeOrderID);
			}
		}
	}

	// 刷新可选委托列表
	public void RefreshOrder(EscortAgencyData escortAgencyData)
	{
		// Replaces the whole selectable list; order IDs keep counting up from NextOrderID, so new
		// orders don't reuse an earlier ID of this agency.
		escortAgencyData.SelectableOrderMap.Clear();

		int level = (int)SingletonMonoBehaviour<TechnologyModel>.Instance.GetValue("escort_level");
		// The escort_level tech value picks a row of per-level probabilities, and each of the
		// RefreshOrderCount draws picks one level from that row.
		float[] probalilities = mGameData.OrderLevelProbability[level];
		for (int i = 0; i < mGameData.RefreshOrderCount; i++)
		{
			float selection = Random.value;
			// Each entry is that level's own probability, not a running total: with a row of 0.5,
			// 0.3, 0.2, a draw of 0.7 passes level 1, leaves 0.2 and picks level 2. If a row sums
			// to less than 1, a draw above the sum adds no order.
			for (int j = 0; j < probalilities.Length; j++)
			{
				if (selection <= probalilities[j])
				{
					OrderInfo orderInfo = mGameData.OrderInfoTable[j];
					int locationIndex = Random.Range(0, mLocationList.Count);
					// The +1 is needed because Unity's integer Random.Range excludes its upper
					// bound; ChrID -1 marks an order nobody has taken, and Speed is fixed from the
					// tech value at the moment the order is generated.
					OrderData orderData = new OrderData()
					{
						Level = j + 1,
						ChrID = -1,
						Value = Random.Range(orderInfo.ValueInterval[0], orderInfo.ValueInterval[1] + 1),
						LocationID = mLocationList[locationIndex],
						ObjectDistance = mGameData.DistanceMap[mLocationList[locationIndex]],
						CurrentDistance = 0,
						EventTriggered = false,
						Speed = SingletonMonoBehaviour<TechnologyModel>.Instance.GetValue("escort_speed")
					};
					orderData.ManPower = orderInfo.ManPower;
					escortAgencyData.SelectableOrderMap[escortAgencyData.NextOrderID] = orderData;
					escortAgencyData.NextOrderID++;

					break;
				}

				selection -= probalilities[j];
			}
		}

		// Listeners get a single broadcast after all orders are added.
		EventDispatcher.Broadcast("EscortAgency.UpdateSelectableOrderList", escortAgencyData.ID);
	}

	/// <summary>
	/// Starts a selectable order with a character. The checks run in this order: the order still
	/// exists, the character's rank meets the level's RequiredRank, and the agency has enough
	/// FreeManPower; each failure writes its own system record and returns false.
	/// </summary>
	public bool AddChrSchedule(int buildingID, int orderID, int chrID)
	{
		// The dictionary indexer throws KeyNotFoundException if the building has no agency data.
		EscortAgencyData escortAgencyData = mUserData.EscortAgencyDataMap[buildingID.ToString()];
		OrderData orderData;
		if (escortAgencyData.SelectableOrderMap.TryGetValue(orderID, out orderData))
		{
			Character chr = SingletonMonoBehaviour<CharacterModel>.Instance.GetChrByID(chrID);
			OrderInfo orderInfo = mGameData.OrderInfoTable[orderData.Level - 1];
			if (chr.GetRank() >= orderInfo.RequiredRank)
			{
				if (escortAgencyData.FreeManPower >= orderData.ManPower)
				{
					// Manpower is reserved here and given back on arrival in UpdateStartedOrders.
					escortAgencyData.FreeManPower -= orderData.ManPower;
					escortAgencyData.SelectableOrderMap.Remove(orderID);
					escortAgencyData.StartedOrderMap[orderID] = orderData;
					// The event is rolled once, at the start, so its deltas stay fixed for the
					// whole trip.
					CheckOrderEvent(orderData);
					orderData.ChrID = chrID;
					// Any other schedule is cleared before CharacterModel marks the character as
					// dispatched to this building.
					SingletonMonoBehaviour<ScheduleModel>.Instance.UnScheduleChr(chrID);
					SingletonMonoBehaviour<CharacterModel>.Instance.ScheduleChr(chrID, (int)DispatchType.EscortAgency,
						buildingID);
					return true;
				}
				else
				{
					string recordText =
						Singleton<LocalizationManager>.Instance.GetText(ConstText.EscortLackManPower);
					SingletonMonoBehaviour<RecordModel>.Instance.AddRecord(RecordType.System, recordText);
				}
			}
			else
			{
				string recordText = Singleton<LocalizationManager>.Instance.GetText(ConstText.EscortNotMatchRank);
				SingletonMonoBehaviour<RecordModel>.Instance.AddRecord(RecordType.System, recordText);
			}
		}
		else
		{
			string recordText = Singleton<LocalizationManager>.Instance.GetText(ConstText.EscortOrderCancel);
			SingletonMonoBehaviour<RecordModel>.Instance.AddRecord(RecordType.System, recordText);
		}

		return false;
	}

	/// <summary>
	/// Buys one manpower for BaseManPowerPrice while OwnedManPower is below MaxManPower; only
	/// OwnedManPower grows, and FreeManPower is left as it is.
	/// </summary>
	public void PurchaseManPower(EscortAgencyData escortAgencyData)
	{
		if (escortAgencyData.MaxManPower > escortAgencyData.OwnedManPower)
		{
			if (SingletonMonoBehaviour<ItemModel>.Instance.GetMoney() >= mGameData.BaseManPowerPrice)
			{
				SingletonMonoBehaviour<ItemModel>.Instance.AddMoney(-mGameData.BaseManPowerPrice);
				escortAgencyData.OwnedManPower += 1;
			}
			else
			{
				string recordText =
					Singleton<LocalizationManager>.Instance.GetText(ConstText.EscortNoMoneyPurchaseManPower);
				SingletonMonoBehaviour<RecordModel>.Instance.AddRecord(RecordType.System, recordText);
			}
		}
		else
		{
			string recordText =
				Singleton<LocalizationManager>.Instance.GetText(ConstText.EscortManPowerReachUpperLimit);
			SingletonMonoBehaviour<RecordModel>.Instance.AddRecord(RecordType.System, recordText);
		}
	}

	#endregion


	#region 数据接口

	/// <summary>
	/// Sets all three manpower counts to BaseManPower and generates the first selectable orders
	/// before storing the agency in the map.
	/// </summary>
	public void AddBuilding(int buildingID)
	{
		EscortAgencyData escortAgencyData = new EscortAgencyData()
		{
			ID = buildingID,
			MaxManPower = mGameData.BaseManPower,
			OwnedManPower = mGameData.BaseManPower,
			FreeManPower = mGameData.BaseManPower,
			NextOrderID = 0,
			SelectableOrderMap = new Dictionary<int, OrderData>(),
			StartedOrderMap = new Dictionary<int, OrderData>()
		};
		RefreshOrder(escortAgencyData);
		mUserData.EscortAgencyDataMap[buildingID.ToString()] = escortAgencyData;
	}

	public List<int> GetChrList(int buildingID)
	{
		return null;
	}

	public EscortAgencyData GetEscortAgencyData(int buildingID)
	{
		return mUserData.EscortAgencyDataMap[buildingID.ToString()];
	}

	public string GetBuildingName()
	{
		return SingletonMonoBehaviour<BuildingModel>.Instance.GetBuildingName(mGameData.ID);
	}

	public EscortEvent GetEscortEvent(int index)
	{
		return mGameData.EventTable[index];
	}

	public OrderInfo GetOrderInfo(int level)
	{
		return mGameData.OrderInfoTable[level - 1];
	}

	#endregion


	/// <summary>
	/// Only the selectable list is cleared; started orders keep running and still pay on arrival.
	/// </summary>
	public void OnBuildingDestroyed(int buildingID)
	{
		GetEscortAgencyData(buildingID).SelectableOrderMap.Clear();
	}

	public void UnScheduleChr(int buildingID, int chrID)
	{
	}

	/// <summary>
	/// Cancels the started order carried by the quitting character: the cargo value is taken from
	/// money and from TotalMoney, prestige drops by LostPrestige, and a system record is written.
	/// Only the first matching order is handled.
	/// </summary>
	void IBuildingModel.OnDiscipleQuitSchool(int buildingID, int chrID)
	{
		EscortAgencyData escortAgencyData = GetEscortAgencyData(buildingID);
		int removedOrderID = -1;
		foreach (KeyValuePair<int, OrderData> pair in escortAgencyData.StartedOrderMap)
		{
			OrderData orderData = pair.Value;
			if (orderData.ChrID == chrID)
			{
				removedOrderID = pair.Key;
				SingletonMonoBehaviour<CharacterModel>.Instance.UnScheduleChr(chrID);
				SingletonMonoBehaviour<ItemModel>.Instance.AddMoney(-orderData.Value);
				SingletonMonoBehaviour<SchoolModel>.Instance.ChangePrestige(-mGameData.LostPrestige);
				escortAgencyData.TotalMoney -= orderData.Value;
				EventDispatcher.Broadcast("EscortAgency.RemoveStartedOrderItem", escortAgencyData.ID, pair.Key);
				using (Zstring.Block())
				{
					// The builder is taken from Custom.Util and handed back through
					// RecycleStringBuiler once the record text is built.
					StringBuilder sb = Custom.Util.GetStringBuilder();
					Character chr = SingletonMonoBehaviour<CharacterModel>.Instance.GetChrByID(chrID);
					sb.AppendFormat(Singleton<LocalizationManager>.Instance.GetText(ConstText.EscortBetray),
						(Zstring)mGameData.LostPrestige,
						SingletonMonoBehaviour<ItemModel>.Instance.GetMoneyText(orderData.Value));
					sb.ReplaceParam("PLAYER", chr.GetName());
					string recordText = sb.ToString();
					SingletonMonoBehaviour<RecordModel>.Instance.AddRecord(RecordType.System, recordText);
					Custom.Util.RecycleStringBuiler(sb);
				}

				break;
			}
		}

		// Removal waits until after the loop; when no order matched, the key is -1, and
		// Dictionary.Remove with a missing key just returns false.
		escortAgencyData.StartedOrderMap.Remove(removedOrderID);
	}

	/// <summary>
	/// Each started order holds one character, so this is the number of characters out on escort.
	/// </summary>
	int IBuildingModel.GetChrCount(int buildingID)
	{
		return GetEscortAgencyData(buildingID).StartedOrderMap.Count;
	}

	public string GetDispatchName(int buildingID, int chrID)
	{
		WorkData workData = SingletonMonoBehaviour<SchoolModel>.Instance.GetWorkData(chrID);
		return SingletonMonoBehaviour<CharacterModel>.Instance.GetDispatchNameByType((int)workData.Dispatch);
	}

	bool IBuildingModel.IsWorking(int buildingID)
	{
		return GetEscortAgencyData(buildingID).StartedOrderMap.Count > 0;
	}
}
