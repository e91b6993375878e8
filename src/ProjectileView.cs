/*
 * Moves a projectile in a straight line from the attacker's avatar/HitEffectSlot to the target's
 * hurt slot over a duration given in milliseconds, then sets mDone.
 */
using UnityEngine;

public class ProjectileView : MonoBehaviour
{
    public BattleEntity mEntity;
    BattleEntityView mEntityView;
    BattleEntityView mTargetEntityView;
    Vector3 mTargetPosition;
    Vector3 mSrcPosition;

    float mDuration;
    float mTotalDuration;

    public bool mDone;

    /// <summary>
    /// InitImp runs first because the hurt slot lookup reads mEntity.CurrentAction. The same offset
    /// is added to both ends, so the path is shifted rather than bent.
    /// </summary>
    public void Init(BattleEntity entity, Vector3 offset, ProjectileTargetType type, int targetEntityID, float duration)
    {
        InitImp(entity, offset, duration);

        int move_hurt_type = mEntity.CurrentAction.AtkMovesInfo.GetProperty(MartialMovesProperty.BodyHurtAnimType);
        mTargetEntityView = BattleManager.Instance.GetEntityViewByID(targetEntityID);

        string hurtSlot = SingletonMonoBehaviour<BattleModel>.Instance.mGameData.HurtAnimSlot[move_hurt_type];
        var targetOrigPos = mTargetEntityView.mContainer[hurtSlot].transform.position;

        mTargetPosition = targetOrigPos + offset;
    }

    public void InitImp(BattleEntity entity, Vector3 offset, float duration)
    {
        mEntity = entity;
        mEntityView = BattleManager.Instance.GetEntityViewByID(entity.ID);

        mSrcPosition = mEntityView.transform.Find("avatar/HitEffectSlot").position + offset;
        transform.localPosition = mSrcPosition;

        // The duration is given in milliseconds, so 300 gives a 0.3-second flight.
        mTotalDuration = duration * 0.001f;
    }

    void Update()
    {
        mDuration += Time.deltaTime;

        var percentage = mDuration / mTotalDuration;
        transform.localPosition = Vector3.Lerp(mSrcPosition, mTargetPosition, percentage);

        // mDone stays true once set, and later frames keep the projectile on the target because
        // Lerp clamps ratios past 1.
        if (mDuration >= mTotalDuration)
        {
            mDone = true;
        }
    }
}
