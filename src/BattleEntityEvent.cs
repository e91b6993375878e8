/*
 * Turns hurt-animation events (high, middle, low) into reactions on the targets of the owning
 * entity's current action. Start finds the entity through the parent's BattleEntityView. For each
 * target, PlayAnim places a hit or parry effect at the hurt slot chosen by the index, then plays
 * the matching clip from the target's attack skill. PoZhao is tested before Parry, so a result
 * that carries both flags takes the hit path.
 */
using UnityEngine;

public class BattleEntityEvent : MonoBehaviour
{
    BattleEntity Entity;
    void Start()
    {
        // Needs a BattleEntityView on the parent. mEntity is read once here, so an entity assigned
        // later is not seen.
        Entity = transform.parent.GetComponent<BattleEntityView>().mEntity;
    }

    public void HurtUp()
    {
        PlayAnim(0);
    }

    public void HurtMiddle()
    {
        PlayAnim(1);
    }

    public void HurtDown()
    {
        PlayAnim(2);
    }

    private void PlayAnim(int type)
    {
        // Skips events that fire before Start, or when the view had no entity.
        if (Entity == null)
            return;

        foreach (var item in Entity.CurrentAction.Targets)
        {
            var itemView = BattleManager.Instance.GetEntityViewByID(item.ID);
            if (Entity.ResultData.Result.CheckFlag(BattleActionResult.PoZhao))
            {
                Transform hitEffect = BattleManager.Instance.GenerateHitEffect();
                // The hurt type indexes HurtAnimSlot, so that array needs at least three entries
                // to cover all three events.
                string hurtAnimSlot = SingletonMonoBehaviour<BattleModel>.Instance.mGameData.HurtAnimSlot[type];
                hitEffect.position = itemView.mContainer[hurtAnimSlot].transform.position;
                Singleton<ResourcesManager>.Instance.ReleaseInstance(hitEffect.gameObject, 1);

                // 命中效果
                MartialSkillData skillData = item.mChr.GetAtkMartialSkill();
                MartialSkillInfo skillInfo = SingletonMonoBehaviour<MartialSkillModel>.Instance.GetSkillInfoByID(skillData.ID);
                // Hurt types 0, 1 and 2 map to AvatarAnimType 6, 7 and 8. For example, HurtMiddle
                // passes 1, which gives (AvatarAnimType)7.
                int animID = skillInfo.GetAnimID((AvatarAnimType)(6 + type));
                AvatarAnimInfo animInfo = skillInfo.GetAnimInfo(animID);
                itemView.PlayAnim(animInfo);
            }
            else if (Entity.ResultData.Result.CheckFlag(BattleActionResult.Parry))
            {

                Transform parryEffect = BattleManager.Instance.GenerateParryEffect();
                string hurtAnimSlot = SingletonMonoBehaviour<BattleModel>.Instance.mGameData.HurtAnimSlot[type];
                parryEffect.position = itemView.mContainer[hurtAnimSlot].transform.position;
                Singleton<ResourcesManager>.Instance.ReleaseInstance(parryEffect.gameObject, 1);

                // 格挡效果
                MartialSkillData skillData = item.mChr.GetAtkMartialSkill();
                MartialSkillInfo skillInfo = SingletonMonoBehaviour<MartialSkillModel>.Instance.GetSkillInfoByID(skillData.ID);
                int animID = skillInfo.GetAnimID(AvatarAnimType.Parry);
                AvatarAnimInfo animInfo = skillInfo.GetAnimInfo(animID);
                itemView.PlayAnim(animInfo);
            }
        }
    }
}
