/*
 * Battle-level idle state. On entry it settles equipment queued in BrokenEquipmentMap during the
 * last action, then checks whether the battle is over. Each frame it fills every living entity's
 * speed gauge, and when a gauge reaches 100 it starts that entity's turn and moves the battle to
 * BattleStateCommand. Settling equipment unequips and removes each item, refreshes a living weapon
 * owner's moves and idle animation, logs a broken or consumed message with floating text, clears
 * the map and broadcasts the gathered description.
 */
using System.Collections.Generic;
using ByTheTale.StateMachine;
using UnityEngine;

public class BattleStateIdle : State
{
    private BattleEntityView actorView;

    public override void Enter()
    {
        base.Enter();
        if (BattleManager.Instance.BrokenEquipmentMap.Count > 0)
        {
            foreach (KeyValuePair<int,ItemData> kv in BattleManager.Instance.BrokenEquipmentMap)
            {
                ItemData equipment = kv.Value;
                // The owner is found through the item's WearedChrID, which is read before the item
                // is unequipped and removed.
                int characterID = equipment.GetProperty(ItemProperty.WearedChrID);
                BattleEntity entity = BattleManager.Instance.GetEntityByChrID(characterID);
                string nameStr = entity.mChr.GetName();
                //Remove
                entity.mChr.UnEquipItem(equipment);
                SingletonMonoBehaviour<ItemModel>.Instance.RemoveItem(equipment.ID);

                ItemInfo info = SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID(equipment.InfoID);
                // Losing a weapon changes a living owner's moves and idle animation, so both are
                // rebuilt from the character's attack skill.
                if (info.CheckAttributes(ItemInfoAttributes.IsWeapon) && entity.IsAlive)
                {
                    entity.EquipedActiveMovesList.Clear();
                    entity.mChr.GetEquipedActiveMoves(entity.EquipedActiveMovesList);

                    MartialSkillData atkSkill = entity.mChr.GetAtkMartialSkill();
                    MartialSkillInfo atkSkillInfo = SingletonMonoBehaviour<MartialSkillModel>.Instance.GetSkillInfoByID(atkSkill.ID);
                    AvatarAnimInfo animInfo = atkSkillInfo.GetAnimInfo(atkSkillInfo.GetAnimID(AvatarAnimType.Idle));
                    BattleManager.Instance.GetEntityViewByID(entity.ID).PlayAnim(animInfo);
                }
                // Items of equip type 6 use the HiddenConsumed and HiddenUseOut texts. Every other
                // item is reported as broken, with weapon or armor floating text.
                if (info.GetProperty(ItemProperty.EquipType) != 6)
                {
                    string equipmentBrokenMsgString = Singleton<LocalizationManager>.Instance.Format(
                    ConstText.EquipmentBroken, nameStr, equipment.GetName());
                    BattleManager.Instance.AppendBattleDesc(equipmentBrokenMsgString);

                    if (info.CheckAttributes(ItemInfoAttributes.IsWeapon))
                    {
                        string floatingMsg = Singleton<LocalizationManager>.Instance.GetText(ConstText.WeaponBrokenFloatingMsg);
                        EventDispatcher.Broadcast("Battle.AddHurt0", entity.ID, floatingMsg);
                    }
                    else
                    {
                        string floatingMsg = Singleton<LocalizationManager>.Instance.GetText(ConstText.ArmorBrokenFloatingMsg);
                        EventDispatcher.Broadcast("Battle.AddHurt0", entity.ID, floatingMsg);
                    }
                }
                else
                {
                    string equipmentBrokenMsgString = Singleton<LocalizationManager>.Instance.Format(
                    ConstText.HiddenConsumed, nameStr, equipment.GetName());
                    BattleManager.Instance.AppendBattleDesc(equipmentBrokenMsgString);

                    string floatingMsg = Singleton<LocalizationManager>.Instance.GetText(ConstText.HiddenUseOutFloatingMsg);
                    EventDispatcher.Broadcast("Battle.AddHurt0", entity.ID, floatingMsg);
                }
            }
            // The map is cleared after the loop and not during it, since the dictionary is being
            // enumerated.
            BattleManager.Instance.BrokenEquipmentMap.Clear();
            // The gathered description is only broadcast when it is non-empty.
            string msgRecord = BattleManager.Instance.GetFinalBattleDesc();
            if (msgRecord.Length > 0)
            {
                EventDispatcher.Broadcast("Battle.AddRecord", msgRecord);
            }
        }

        // Checked on every entry, even when no equipment broke.
        if (BattleManager.Instance.CheckOver())
        {
            BattleManager.Instance.ChangeState<BattleStateOver>();
        }
    }

    public override void Execute()
    {
        base.Execute();
        // Gauges stop filling once the battle is over.
        if (BattleManager.Instance.IsOver)
        {
            return;
        }

        BattleEntity actor = null;
        foreach (var entity in BattleManager.Instance.GetAllEntitiesMap())
        {
            BattleEntity tarEntity = entity.Value;
            if (!tarEntity.IsAlive)
            {
                continue;
            }
            int atkSpeed = tarEntity.mChr.GetCurrentValue(CharacterPropertyType.AtkSpeed);
            // The gauge fills at 50 + AtkSpeed/30 per second, capped at 200 before the modifiers.
            // For example, AtkSpeed 300 gives 60 per second, so an empty gauge fills in about 1.7
            // seconds: 2.2 with MoveSlow (45) and 1.3 with MoveFast (75). MoveSlow wins when both
            // are set.
            float speed = Mathf.Min(50f + atkSpeed / 30f, 
                200f) * Time.deltaTime;
            if (tarEntity.mChr.CheckModifierState(ModifierState.MoveSlow))
            {
                speed *= 0.75f;
            }
            else if (tarEntity.mChr.CheckModifierState(ModifierState.MoveFast))
            {
                speed *= 1.25f;
            }
            tarEntity.SpeedValue += speed;
            // The gauge is clamped at 100. If several entities reach 100 in the same frame, the
            // last one in map order becomes the actor, and the rest keep a full gauge.
            if (tarEntity.SpeedValue >= 100f)
            {
                tarEntity.SpeedValue = 100f;
                actor = tarEntity;
            }
        }
        // The actor's view starts its turn first, then the battle switches to command input.
        if (actor != null)
        {
            actorView = BattleManager.Instance.GetEntityViewByID(actor.ID);
            actorView.ChangeState<BattleEntityStateTurnStart>();
            machine.ChangeState<BattleStateCommand>();
        }
    }
}
