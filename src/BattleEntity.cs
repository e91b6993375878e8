/*
 * Holds one fighter's per-battle state and the turn-based rules around it: SP, cooldowns, the
 * current action and damage intake. Cooldowns are stored as the turn number at which a move or
 * common action is ready again. The Set...CD methods write currentTurn plus the configured
 * cooldown, and the Valid...CD methods drop entries whose turn has come. RecieveDamage turns
 * damage into SP, lowers HP, broadcasts hurt text and, on defeat, adds the entity to
 * BattleManager's DieEntityList. Reset clears per-battle state but leaves ID, ChrID, Position and
 * Team as they are.
 */
using System.Collections.Generic;

public class BattleEntity
{
	public int        ID;
	public int        ChrID; // 角色ID
	public Character  mChr;
	public CharacterInfo mChrInfo;
	public float      ForwardDuration;
	public int        Position; // Position
	public int        Team; // Team
	public int        mCurrentTurn;
	public float      SP; // 内力
	// 战斗表现层
	public ItemData     DroppedWeapon;
	public BattleAction CurrentAction { get; private set; }
	public bool         IsAlive;
	// 反击,缴械
	public bool BeCounterAttack;
	public bool BeDisarm;
	// 武功&动作CD
	public Dictionary<string, Dictionary<int, int>> mMartialMoveCDMap; // Key：武功ID Value：Key 武功Move ID Value: 标记为可使用的回合
	public Dictionary<int, int>         mCommonActionCDMap;    // 通用动作CD
	/// <summary>
	/// Each pair is a martial art ID and one of its move IDs, as passed to
	/// MartialSkillModel.GetMoves.
	/// </summary>
	public List<KeyValuePair<string, int>> EquipedActiveMovesList;
	public float             SpeedValue; // 行动条的速度
	public int               MoveSlow;
	public int               BurstSeam; // 内力缝

	public bool HasNextMove;

	public BattleActionResultData ResultData;
	
	private BattleAction currentAction;
	#region Skill
	/// <summary>
	/// The three collections and ResultData must already exist, because they are cleared here
	/// rather than replaced.
	/// </summary>
	public void Reset()
	{
		this.DroppedWeapon = null;
		this.mChr = null;
		this.mChrInfo = null;
		this.currentAction = null;
		this.SP = 0.0f;
		this.mMartialMoveCDMap.Clear();
		this.EquipedActiveMovesList.Clear();
		this.mCommonActionCDMap.Clear();
		this.MoveSlow = 0;
		this.BurstSeam = 0;
		this.ResultData.Reset();
		this.HasNextMove = false;
		this.BeCounterAttack = false;
		this.BeDisarm = false;
		this.IsAlive = false;
		this.SpeedValue = 0.0f;
	}
	
	/// <summary>
	/// Returns (null, -1) when no active moves are equipped; otherwise it returns the entry that
	/// GetRandomValue picks from the list.
	/// </summary>
	public (string martialID, int moveID) GetRandomEquipedActiveMoves()
	{
		(string martialID,int moveID) result = (null,-1);

		if(EquipedActiveMovesList.Count>0)
		{
			var move = EquipedActiveMovesList.GetRandomValue();
			result.martialID = move.Key;
			result.moveID = move.Value;
		}

		return result;
	}
	
	/// <summary>
	/// Picks the equipped move with the highest SP cost, but only if SP covers that cost; it never
	/// falls back to a cheaper move. Ties keep the earliest move, and if no cost is above zero the
	/// result is (null, -1). Example: costs 10, 30, 30, 20 record the first 30-cost move; with SP
	/// 25 the result is (null, -1), and with SP 30 it is that move.
	/// </summary>
	public (string martialID, int moveID) GetMaxSPMoves()
	{
		(string martialID,int moveID) result = (null,-1);

		if (EquipedActiveMovesList.Count > 0)
		{
			int maxspCost = 0;

			using (DictionaryPool<int, KeyValuePair<string, int>>.Block(out var costsMoveMap))
			{
				foreach (var move in EquipedActiveMovesList)
				{
					int spCost = SingletonMonoBehaviour<MartialSkillModel>.Instance.GetMoves(move.Key, move.Value).GetProperty(MartialMovesProperty.SPCost);
					if (spCost > maxspCost)
					{
						maxspCost = spCost;
						// Only a strictly higher cost is stored, so once the map has an entry it
						// also has one for maxspCost.
						costsMoveMap[spCost] = move;
					}
				}

				if (costsMoveMap.Count > 0 && SP >=maxspCost)
				{
					result.martialID = costsMoveMap[maxspCost].Key;
					result.moveID = costsMoveMap[maxspCost].Value;
				}
			}
		}


		return result;
	}
	#endregion

	#region 战斗表现 
	/// <summary>
	/// Passing null hands the previous action to BattleManager for recycling before it is cleared;
	/// the UI event is still broadcast when the action is null.
	/// </summary>
	public void SetCurrentAction(BattleAction action, bool showActionUI = true) 
	{
		if (action == null)
		{
			BattleManager.Instance.RecycleBattleAction(CurrentAction);
		}
		
		this.CurrentAction = action;
		if (showActionUI)
		{
			EventDispatcher.Broadcast("Battle.SetCurAction", this.ID, action);
		}

	}

	public int GetPosition()
	{
		return this.Position;
	}

	public void SetPosition(int value)
	{
		this.Position = value;
	}

	public int GetTeam()
	{
		return this.Team;
	}
	#endregion
	
	// 获取武功CD时间
	public int GetMartialMoveCD(string martialID, int moveID)
	{
		// Returns the stored ready turn, or 0 when the martial art or the move has no entry.
		int result = 0;
		if (mMartialMoveCDMap.TryGetValue(martialID, out var movesMap))
		{
			movesMap.TryGetValue(moveID, out result);
		}


		return result;
	}

	public void SetMartialMoveCD(string martialID, MartialMovesInfo movesInfo, int currentTurn)
	{
		int cdtime = movesInfo.GetProperty(MartialMovesProperty.CDTime);
		// A zero cooldown stores nothing, so GetMartialMoveCD keeps returning 0 for that move.
		if (cdtime == 0)
		{
			return;
		}
		
		if (!mMartialMoveCDMap.TryGetValue(martialID, out var movesMap))
		{
			movesMap     = new Dictionary<int, int>();
			mMartialMoveCDMap[martialID] = movesMap;
		}

		// Example: CDTime 3 set on turn 5 stores 8.
		movesMap[movesInfo.ID] = currentTurn + cdtime;
	}

	/// <summary>
	/// Only an entry whose turn equals currentTurn exactly is removed, so clearing every entry
	/// needs a call for each turn in sequence. IDs are collected first because a Dictionary cannot
	/// be changed while it is enumerated; inner maps that become empty stay in mMartialMoveCDMap.
	/// </summary>
	public void ValidMoveCD(int currentTurn)
	{
		using (ListPool<int>.Block(out var tempRemoveList))
		{
			foreach (var kvp1 in mMartialMoveCDMap)
			{
				foreach (var kvp2 in kvp1.Value)
				{
					if (kvp2.Value == currentTurn)
					{
						tempRemoveList.Add(kvp2.Key);
					}
				}

				foreach (var id in tempRemoveList)
				{
					kvp1.Value.Remove(id);
				}
				
				// The list is emptied for each martial art so that IDs from one inner map are not
				// removed from the next one.
				tempRemoveList.Clear();
			}
		}
	}


	// 获取动作CD时间
	public int GetCommonActionCD(CommonBattleActionType type)
	{
		// When the type has no entry, TryGetValue leaves result at 0.
		int result ;
		this.mCommonActionCDMap.TryGetValue((int)type, out  result);
		return result;
	}

	public void SetCommonActionCD(CommonBattleAction commonBattleAction, int currentTurn)
	{
		int cdTime = commonBattleAction.Cooldown;
		if (cdTime == 0)
		{
			return;
		}

		// The key is the action type's int value, and the value is the turn the action is ready
		// again, as with move cooldowns.
		mCommonActionCDMap[(int)commonBattleAction.Type] = currentTurn + cdTime;
	}

	public void ValidCommonActionCD(int currentTurn)
	{
		using (ListPool<int>.Block(out var tempRemoveList))
		{
			foreach (var kvp in mCommonActionCDMap)
			{
				if (kvp.Value == currentTurn)
				{
					tempRemoveList.Add(kvp.Key);
				}
			}

			foreach (var key in tempRemoveList)
			{
				mCommonActionCDMap.Remove(key);
			}
		}

	}

	public void RecieveDamage(int damage, BattleDamageType damageType)
	{
		float maxHP = this.mChr.GetMaxValue(CharacterPropertyType.HP);

		// SP gain is damage as a share of max HP, times 300: 200 damage against 1000 max HP adds
		// 60 SP, capped at SPMax.
		this.SP += (float) damage / maxHP * 300f;
		if (this.SP >= SingletonMonoBehaviour<BattleModel>.Instance.mGameData.SPMax)
		{
			this.SP = SingletonMonoBehaviour<BattleModel>.Instance.mGameData.SPMax;
		}
		
		this.mChr.ChangeStatRawValue(CharacterPropertyType.HP, -damage);
		
		// Damage types without a case broadcast no hurt text.
		switch (damageType)
		{
			case BattleDamageType.WaiGong:
				EventDispatcher.Broadcast("Battle.AddHurt1", this.ID, "<color=#ff0000>-{0}</color>", damage);
				break;
			case BattleDamageType.NeiGong:
				EventDispatcher.Broadcast("Battle.AddHurt1", this.ID, "<color=#00a0ff>-{0}</color>", damage);
				break;
			case BattleDamageType.Special:
				EventDispatcher.Broadcast("Battle.AddHurt1", this.ID, "<color=#ffff00>-{0}</color>", damage);
				break;
			case BattleDamageType.Return:
				EventDispatcher.Broadcast("Battle.AddHurt1", this.ID, "<color=#ffa500>反伤 {0}</color>", damage);
				break;
			case BattleDamageType.Fanzhen:
				EventDispatcher.Broadcast("Battle.AddHurt1", this.ID, "<color=#ffa500>反震 {0}</color>", damage);
				break;
		}
		// Defeat is checked only while the entity is alive, so it is added to DieEntityList once.
		if (this.IsAlive)
		{
			float normalizedValue = this.mChr.GetStat(CharacterPropertyType.HP).CurrentValueNormalized;
			if (BattleManager.Instance.BattleType == BattleType.Compete)
			{
				if (normalizedValue <= 0.5f) // 如果是比试，只能扣到50%，也就是一半
				{
					this.IsAlive = false;
				}
			}
			else
			{
				if (normalizedValue <= 0.0f)
				{
					this.IsAlive = false;
				}
			}
			
			if (!this.IsAlive)
			{
				BattleManager.Instance.DieEntityList.Add(this);
			}
		}
		// A defeated fighter is kept at 1 HP instead of 0, also when a later blow hits it.
		if (!this.IsAlive && mChr.GetCurrentValue(CharacterPropertyType.HP) == 0) // 避免导致0血
		{
			mChr.SetStatRawValue(CharacterPropertyType.HP,1);
		}
	}
}
