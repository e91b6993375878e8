using System.Collections.Generic;
using System.Text;
using ByTheTale.StateMachine;
using Custom;
using UnityEngine;

/// <summary>
/// Runs a battle under BattleRoot: builds a fighter (BattleEntity and its BattleEntityView) for each
/// character, drives the battle states (NotStart, Init, Idle, Command, Attack, Over), gathers the
/// battle text and pools the actions.
/// </summary>
public class BattleManager : MachineBehaviour
{
	public static BattleManager Instance { get; private set; }

	/// <summary>
	/// True: the player's fighters choose their own commands, as team 1 always does; false: the
	/// command screen (PanelBattle) asks the player.
	/// </summary>
	public bool mAutoBattle;
	public BattleType BattleType { get; private set; }
	public bool IsOver { get; private set; }
	public BattleResult Result { get; private set; }
	public List<BattleEntity> DieEntityList = new List<BattleEntity>();
	public Dictionary<int, ItemData> BrokenEquipmentMap = new Dictionary<int, ItemData>();
	/// <summary>
	/// The fighter whose defence effect answers the current move with a counter attack.
	/// </summary>
	public BattleEntity CounterEntity;

	private const float EntitySpacing = 1.5f;
	private const float TeamDistance = 3f;

	private readonly Dictionary<int, BattleEntity> mEntityMap = new Dictionary<int, BattleEntity>();
	private readonly Dictionary<int, BattleEntityView> mEntityViewMap = new Dictionary<int, BattleEntityView>();
	private readonly List<int> mEnemyChrIDList = new List<int>();
	/// <summary>
	/// Those told the result when the battle ends: the challenger's model in a battle against him.
	/// </summary>
	private readonly List<IBattleEnd> mBattleEndList = new List<IBattleEnd>();
	private readonly Stack<BattleAction> mActionPool = new Stack<BattleAction>();
	private readonly StringBuilder mBattleDesc = new StringBuilder();
	private readonly StringBuilder mBattleDescAfterHit = new StringBuilder();
	private int mNextEntityID;
	private float mShakeTime;

	public override void Awake()
	{
		Instance = this;
		base.Awake();
	}

	public override void AddStates()
	{
		AddState<BattleStateNotStart>();
		AddState<BattleStateInit>();
		AddState<BattleStatePrepare>();
		AddState<BattleStateIdle>();
		AddState<BattleStateCommand>();
		AddState<BattleStateAttack>();
		AddState<BattleStateOver>();

		SetInitialState<BattleStateNotStart>();
	}

	public override void Update()
	{
		base.Update();
		if (mShakeTime > 0)
		{
			mShakeTime -= Time.deltaTime;
			transform.localPosition = mShakeTime > 0 ? (Vector3)(Random.insideUnitCircle * 0.1f) : Vector3.zero;
		}
	}

	#region 进入与退出
	/// <summary>
	/// The enemies of the next battle: the characters of the map entities that attack the player.
	/// </summary>
	public void SetEnemyMapEntities(List<MapEntityData> entities)
	{
		mEnemyChrIDList.Clear();
		mBattleEndList.Clear();
		foreach (var entity in entities)
		{
			mEnemyChrIDList.Add(entity.TargetID);
			if (entity.ID == ChallengeModel.Instance.GetChallengerID())
			{
				mBattleEndList.Add(ChallengeModel.Instance);
			}
		}
	}

	/// <summary>
	/// Starts a battle of the given characters (team 0) against the enemies set before (team 1).
	/// </summary>
	public void EnterBattle(BattleType battleType, List<int> chrIDList)
	{
		BattleType = battleType;
		IsOver = false;
		CounterEntity = null;
		DieEntityList.Clear();
		BrokenEquipmentMap.Clear();
		mBattleDesc.Clear();
		mBattleDescAfterHit.Clear();
		gameObject.SetActive(true);
		SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.Battle);

		int maxCount = BattleModel.Instance.GetTeamMemberMaxCount();
		for (int i = 0; i < chrIDList.Count && i < maxCount; i++)
		{
			AddEntity(chrIDList[i], (int)TeamType.My, i);
		}
		for (int i = 0; i < mEnemyChrIDList.Count && i < maxCount; i++)
		{
			AddEntity(mEnemyChrIDList[i], (int)TeamType.Enemy, i);
		}

		foreach (var entity in mEntityMap.Values)
		{
			var context = ContextModel.Instance.GetContext();
			context.SetObjectArg(ContextArgType.TriggerBattleEntity, entity);
			TriggerModel.Instance.TriggerEvent(CustomFunctionType.GenericEntityStartBattle, context);
			ContextModel.Instance.Recycle(context);
		}
		ChangeState<BattleStateInit>();
	}

	private void AddEntity(int chrID, int team, int position)
	{
		var entity = new BattleEntity
		{
			mMartialMoveCDMap = new Dictionary<string, Dictionary<int, int>>(),
			mCommonActionCDMap = new Dictionary<int, int>(),
			EquipedActiveMovesList = new List<KeyValuePair<string, int>>(),
			ResultData = new BattleActionResultData(),
		};
		entity.Reset();
		entity.ID = mNextEntityID++;
		entity.ChrID = chrID;
		entity.mChr = CharacterModel.Instance.GetChrByID(chrID);
		entity.Team = team;
		entity.Position = position;
		entity.mCurrentTurn = 0;
		entity.IsAlive = true;
		entity.mChr.GetEquipedActiveMoves(entity.EquipedActiveMovesList);
		mEntityMap[entity.ID] = entity;

		var go = Singleton<ResourcesManager>.Instance.GetInstance("BattleEntity.prefab");
		go.transform.SetParent(transform);
		go.transform.localPosition = GetEntityPosition(entity);
		var view = go.GetComponent<BattleEntityView>();
		view.Init(new TransformContainer(go.transform), entity, team == (int)TeamType.My ? EntityForward.Right : EntityForward.Left);
		mEntityViewMap[entity.ID] = view;
	}

	/// <summary>
	/// Ends the battle (PanelBattleOver's close): the fighters go, BattleRoot is hidden and the
	/// IBattleEnd listeners get the result.
	/// </summary>
	public void Exit()
	{
		SingletonMonoBehaviour<UIManager>.Instance.CloseUnique(PanelEnum.Battle);
		foreach (var view in mEntityViewMap.Values)
		{
			Singleton<ResourcesManager>.Instance.ReleaseInstance(view.gameObject);
		}
		foreach (var entity in mEntityMap.Values)
		{
			entity.SetCurrentAction(null, false);
		}
		mEntityViewMap.Clear();
		mEntityMap.Clear();
		mEnemyChrIDList.Clear();
		DieEntityList.Clear();
		ChangeState<BattleStateNotStart>();
		gameObject.SetActive(false);
		foreach (var battleEnd in mBattleEndList)
		{
			battleEnd.OnBattleEnd(Result);
		}
		mBattleEndList.Clear();
	}

	/// <summary>
	/// The battle is over when one team has no fighter left standing; the first time, the result is
	/// set and PanelBattleOver opens.
	/// </summary>
	public bool CheckOver()
	{
		if (IsOver)
		{
			return true;
		}
		bool myAlive = false, enemyAlive = false;
		foreach (var entity in mEntityMap.Values)
		{
			if (entity.IsAlive)
			{
				if (entity.Team == (int)TeamType.My) myAlive = true;
				else enemyAlive = true;
			}
		}
		if (myAlive && enemyAlive)
		{
			return false;
		}
		SetOver(myAlive ? BattleResult.PlayerWin : BattleResult.PlayerLose);
		return true;
	}

	private void SetOver(BattleResult result)
	{
		IsOver = true;
		Result = result;
		SingletonMonoBehaviour<UIManager>.Instance.OpenUnique(PanelEnum.BattleOver, result);
	}
	#endregion

	#region 战斗实体
	/// <summary>
	/// A fighter's place: team 0 on the left, team 1 on the right, side by side by Position.
	/// </summary>
	public Vector3 GetEntityPosition(BattleEntity entity)
	{
		float side = entity.Team == (int)TeamType.My ? -1f : 1f;
		return new Vector3(side * (TeamDistance + entity.Position * EntitySpacing), 0, entity.Position);
	}

	public Dictionary<int, BattleEntity> GetAllEntitiesMap()
	{
		return mEntityMap;
	}

	public BattleEntityView GetEntityViewByID(int id)
	{
		mEntityViewMap.TryGetValue(id, out var view);
		return view;
	}

	public BattleEntity GetEntityByChrID(int chrID)
	{
		foreach (var entity in mEntityMap.Values)
		{
			if (entity.ChrID == chrID)
			{
				return entity;
			}
		}
		return null;
	}

	public void GetEntityList(TeamType team, List<BattleEntity> result)
	{
		foreach (var entity in mEntityMap.Values)
		{
			if (entity.Team == (int)team)
			{
				result.Add(entity);
			}
		}
	}

	/// <summary>
	/// Experience for fighting one opponent: 10 per rank of the opponent, times 1 + rank gap / 5 (at
	/// least 0.2), times wuxing / 100 (at least 0.5); a loss gives half.
	/// </summary>
	public int CalcGainExperience(int wuxing, int rank, int enemyRank, bool isWin)
	{
		float exp = 10f * (enemyRank + 1) * Mathf.Max(0.2f, 1f + (enemyRank - rank) * 0.2f) * Mathf.Max(0.5f, wuxing * 0.01f);
		if (!isWin)
		{
			exp *= 0.5f;
		}
		return Mathf.RoundToInt(exp);
	}
	#endregion

	#region 指令
	/// <summary>
	/// Chooses the fighter's action: its costliest equipped move when it can pay for it, else a
	/// normal move of its attack skill, against a random standing enemy (all of them for a group
	/// move).
	/// </summary>
	public void AutoBattleCommand(BattleEntity actor)
	{
		(string martialID, int moveID) = actor.GetMaxSPMoves();
		Command(actor, martialID, moveID);
	}

	/// <summary>
	/// Sets the fighter's action to the equipped move when it can pay for it (the command screen's
	/// pick), else to a normal move of its attack skill.
	/// </summary>
	public void Command(BattleEntity actor, string martialID, int moveID)
	{
		var action = GetBattleAction();
		var movesInfo = martialID != null ? MartialSkillModel.Instance.GetMoves(martialID, moveID) : null;
		if (movesInfo != null && movesInfo.CanPerformMove(actor, martialID))
		{
			action.ActionType = BattleActionType.Martial;
			action.AtkMartialData = actor.mChr.GetMartialSkill(martialID);
			actor.SetMartialMoveCD(martialID, movesInfo, actor.mCurrentTurn);
		}
		else
		{
			action.ActionType = BattleActionType.Attack;
			action.AtkMartialData = actor.mChr.GetAtkMartialSkill();
			var atkInfo = MartialSkillModel.Instance.GetSkillInfoByID(action.AtkMartialData.ID);
			movesInfo = action.AtkMartialData.GetRandomNormalMove(atkInfo.TypeList.Find(t => t >= (int)MartialSkillType.Fist));
		}
		action.AtkMartialInfo = MartialSkillModel.Instance.GetSkillInfoByID(action.AtkMartialData.ID);
		action.AtkMovesInfo = movesInfo;
		action.TargetType = (BattleActionTargetType)movesInfo.GetProperty(MartialMovesProperty.TargetType);
		action.CastPosition = movesInfo.GetProperty(MartialMovesProperty.CastPosition);
		action.ChaseAttack = 0;

		using (ListPool<BattleEntity>.Block(out var enemies))
		{
			foreach (var entity in mEntityMap.Values)
			{
				if (entity.IsAlive && entity.Team != actor.Team)
				{
					enemies.Add(entity);
				}
			}
			if (action.TargetType == BattleActionTargetType.AllEnemy)
			{
				action.Targets.AddRange(enemies);
			}
			else
			{
				action.Targets.Add(enemies.GetRandomValue());
			}
		}
		actor.HasNextMove = movesInfo.GetProperty(MartialMovesProperty.NextMove) != -1;
		actor.SetCurrentAction(action);
	}

	/// <summary>
	/// Sets the fighter's action to a common action (the command screen's pick) and starts its
	/// cooldown; the action is done in place when it lands (DoCommonAction).
	/// </summary>
	public void CommonCommand(BattleEntity actor, CommonBattleAction commonAction)
	{
		var action = GetBattleAction();
		action.ActionType = BattleActionType.CommonAction;
		action.CommonAction = commonAction;
		action.CastPosition = 1;
		action.ChaseAttack = 0;
		actor.SetCommonActionCD(commonAction, actor.mCurrentTurn);
		actor.HasNextMove = false;
		actor.SetCurrentAction(action);
	}

	/// <summary>
	/// A common action takes effect: recover restores inner force by the fighter's MPRecover, rest
	/// does nothing, a weapon change takes the first weapon from the backpack into the hand (the
	/// one held goes back), a skill change equips the first other known skill of the weapon's
	/// type, and a surrender or an escape ends the battle with that result.
	/// </summary>
	public void DoCommonAction(BattleEntity actor, CommonBattleAction commonAction)
	{
		var chr = actor.mChr;
		switch (commonAction.Type)
		{
			case CommonBattleActionType.Recover:
				chr.SetStatRawValue(CharacterPropertyType.MP, chr.GetCurrentValue(CharacterPropertyType.MP) + chr.GetCurrentValue(CharacterPropertyType.MPRecover));
				break;
			case CommonBattleActionType.ChangeWeapon:
				var backpack = ItemModel.Instance.mUserData.BackpackDict[(int)ItemType.Equipment];
				var weapon = backpack.ConvertAll(ItemModel.Instance.GetItemDataByID).Find(item => ItemModel.Instance.GetItemInfoByID(item.InfoID).CheckAttributes(ItemInfoAttributes.IsWeapon));
				if (weapon != null)
				{
					backpack.Remove(weapon.ID);
					var held = chr.EquipItem(weapon, true);
					if (held != null)
					{
						ItemModel.Instance.TryAddBackpackItem(held, 1, false);
					}
				}
				break;
			case CommonBattleActionType.ChangeMartial:
				int skillType = chr.GetAtkSkillType();
				var equiped = chr.GetEquipedMartialSkillByType(skillType);
				foreach (var skill in chr.MartialSkillMap.Values)
				{
					if (skill != equiped && MartialSkillModel.Instance.GetSkillInfoByID(skill.ID).TypeList.Contains(skillType))
					{
						chr.EquipMartialSkill(skillType, skill.ID);
						break;
					}
				}
				break;
			case CommonBattleActionType.Surrender:
			case CommonBattleActionType.Escape:
				SetOver(commonAction.Type == CommonBattleActionType.Surrender ? BattleResult.PlayerSurrender : BattleResult.PlayerEscape);
				ChangeState<BattleStateOver>();
				break;
		}
		actor.EquipedActiveMovesList.Clear();
		chr.GetEquipedActiveMoves(actor.EquipedActiveMovesList);
	}

	public BattleAction GetBattleAction()
	{
		if (mActionPool.Count > 0)
		{
			return mActionPool.Pop();
		}
		return new BattleAction
		{
			Targets = new List<BattleEntity>(),
			ProjectileViewList = new List<ProjectileView>(),
		};
	}

	public void RecycleBattleAction(BattleAction action)
	{
		if (action != null && !mActionPool.Contains(action))
		{
			action.Reset();
			mActionPool.Push(action);
		}
	}
	#endregion

	#region 战斗文本
	public void AppendBattleDesc(string desc)
	{
		AppendLine(mBattleDesc, desc);
	}

	/// <summary>
	/// Text that goes after the hit's own lines (e.g. the recoil of inner force).
	/// </summary>
	public void AppendBattleDescAfterHit(string desc)
	{
		AppendLine(mBattleDescAfterHit, desc);
	}

	private static void AppendLine(StringBuilder sb, string desc)
	{
		if (string.IsNullOrEmpty(desc))
		{
			return;
		}
		if (sb.Length > 0)
		{
			sb.Append('\n');
		}
		sb.Append(desc);
	}

	/// <summary>
	/// The text gathered so far, the after-hit lines last; the caller fills its placeholders and
	/// clears it.
	/// </summary>
	public StringBuilder GetFinalBattleStringBuilder()
	{
		AppendLine(mBattleDesc, mBattleDescAfterHit.ToString());
		mBattleDescAfterHit.Clear();
		return mBattleDesc;
	}

	public string GetFinalBattleDesc()
	{
		var sb = GetFinalBattleStringBuilder();
		string desc = sb.ToString();
		sb.Clear();
		return desc;
	}
	#endregion

	#region 表现
	public Transform GenerateHitEffect()
	{
		return Singleton<ResourcesManager>.Instance.GetInstance("BattleHitEffect.prefab").transform;
	}

	public Transform GenerateParryEffect()
	{
		return Singleton<ResourcesManager>.Instance.GetInstance("BattleParryEffect.prefab").transform;
	}

	public void Shake()
	{
		mShakeTime = 0.2f;
	}

	/// <summary>
	/// Shows the move's trail preset on the fighter's sprite, or hides the trail when it has none.
	/// </summary>
	public void SetTail(BattleEntityView view, MartialMovesInfo movesInfo)
	{
		if (view.mSpriteTrail == null)
		{
			return;
		}
		if (movesInfo != null && !string.IsNullOrEmpty(movesInfo.TrailPreset))
		{
			view.mSpriteTrail.SetTrailPreset(movesInfo.TrailPreset);
			view.mSpriteTrail.EnableTrail();
		}
		else
		{
			view.mSpriteTrail.DisableTrail();
		}
	}
	#endregion
}
