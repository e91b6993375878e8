/*
 * Drives one battle entity's visuals as a state machine. It binds to a TransformContainer, mirrors
 * the avatar to face its side and puts the container on a layer chosen by team. It plays
 * animations by loading a clip into one override slot and firing one trigger. AddStates registers
 * the entity's battle states and starts in idle. PlayAnim depends on the animator, override
 * controller and sprite set up by Init.
 */
using ByTheTale.StateMachine;
using Custom;
using DG.Tweening;
using SpriteTrail;
using UnityEngine;

public class BattleEntityView : MachineBehaviour
{
    public TransformContainer mContainer;
    public Animator mAvatarAnimator;
    public Transform mSpriteTrans;
    SpriteRenderer mSprite;

    AnimatorOverrideController mOverrideController;

    public Sequence mAnimSeq;
    public EntityForward mForward;

    public BattleEntity mEntity;

    /// <summary>
    /// 从飘血开始到飘血结束时长
    /// </summary>
    public float AnimHurtDuration;
    public float AnimDodgeDuration;
    public float AnimParryDuration;
    /// <summary>
    /// 击退位置偏移值
    /// </summary>
    public int KnockbackOffset;
    /// <summary>
    /// 受击动作类型，用于记录高打、中打、低打0、1、2
    /// </summary>
    public int CurHurtType;

    public int TriggerParameterID;

    /// <summary>
    /// 残影特殊效果
    /// </summary>
    public SpriteTrail.SpriteTrail mSpriteTrail;

    public void Init(TransformContainer container, BattleEntity entity, EntityForward forward)
    {
        // The container setup runs first because the facing and layer steps below read mContainer.
        Init(container);
        mForward = forward;
        mEntity = entity;

        var container_avatar = mContainer["avatar"].transform;
        container_avatar.localPosition = Vector3.zero;
        if (forward == EntityForward.Right)
        {
            container_avatar.localScale = Vector3.one;
        }
        else
        {
            // Left-facing entities are mirrored by an X scale of -1, which also flips all child
            // content.
            container_avatar.localScale = new Vector3(-1, 1, 1);
        }

        // Team 0 goes on the BattleEntityPlayer layer and any other team on BattleEntityEnemy.
        if (mEntity.GetTeam() == 0)
        {
            Util.SetLayer(mContainer.transform.gameObject, LayerMask.NameToLayer("BattleEntityPlayer"), true);
        }
        else
        {
            Util.SetLayer(mContainer.transform.gameObject, LayerMask.NameToLayer("BattleEntityEnemy"), true);
        }
    }

    public void Init(TransformContainer container)
    {
        mContainer = container;
        var container_avatar = mContainer["avatar"];
        mAvatarAnimator = container_avatar.GetComponent<Animator>();
        // The override controller wraps the existing controller, so clips can be swapped at
        // runtime while the animator's states stay the same.
        mOverrideController = new AnimatorOverrideController(mAvatarAnimator.runtimeAnimatorController);
        mAvatarAnimator.runtimeAnimatorController = mOverrideController;
        // The hash is computed once so each SetTrigger call skips hashing the string.
        TriggerParameterID = Animator.StringToHash("Play");

        mSpriteTrans = mContainer["AvatarSprite"].transform;
        mSprite = mSpriteTrans.GetComponent<SpriteRenderer>();
        mSpriteTrail = mContainer["AvatarSprite"].GetComponent<SpriteTrail.SpriteTrail>();
    }

    public void PlayAnim(AvatarAnimInfo animInfo)
    {
        using (Zstring.Block())
        {
            // The clip is loaded by the name ClipName plus ".anim", built inside a Zstring.Block
            // scope.
            AnimationClip animInfoClip = Singleton<ResourcesManager>.Instance.GetPrefab<AnimationClip>((string)((Zstring)animInfo.ClipName + (Zstring)".anim"), string.Empty);
            // Every clip goes into the single "move_000" slot, so each call replaces whatever clip
            // was playing before.
            mOverrideController["move_000"] = animInfoClip;
        }
        // Offsets and the tint are reset so that nothing left by a previous animation carries into
        // the new one.
        mAvatarAnimator.transform.localPosition = Vector3.zero;
        mSpriteTrans.transform.localPosition = Vector3.zero;
        mSprite.color = Color.white;

        mAvatarAnimator.SetTrigger(TriggerParameterID);
    }

    /// <summary>
    /// Plays the fighter's animation of that type from its attack skill.
    /// </summary>
    public void PlayAnim(AvatarAnimType animType)
    {
        // Reads mEntity, so this overload works only after the three-argument Init has assigned an
        // entity.
        MartialSkillInfo atkSkillInfo = SingletonMonoBehaviour<MartialSkillModel>.Instance.GetSkillInfoByID(mEntity.mChr.GetAtkMartialSkill().ID);
        PlayAnim(atkSkillInfo.GetAnimInfo(atkSkillInfo.GetAnimID(animType)));
    }

    public override void AddStates()
    {
        AddState<BattleEntityStateIdle>();
        AddState<BattleEntityStateCommand>();
        AddState<BattleEntityStateForward>();
        AddState<BattleEntityStateChase>();
        AddState<BattleEntityStatePreAct>();
        AddState<BattleEntityStateAction>();
        AddState<BattleEntityStatePostAct>();
        AddState<BattleEntityStateLeave>();
        AddState<BattleEntityStateHurt>();
        AddState<BattleEntityStateDodge>();
        AddState<BattleEntityStateParry>();
        AddState<BattleEntityStateFall>();
        AddState<BattleEntityStatePreCounter>();
        AddState<BattleEntityStateTurnEnd>();
        AddState<BattleEntityStateTurnStart>();
        AddState<BattleEntityStateWaitProjectDone>();
        AddState<BattleEntityStateBeCounterAttack>();

        // Every entity starts in the idle state.
        SetInitialState<BattleEntityStateIdle>();
    }
}
