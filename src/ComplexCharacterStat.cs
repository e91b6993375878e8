/// <summary>
/// A stat with a max (HP, stamina ...): the current raw value, the max's base and raw parts, a
/// percent factor and a constant that modifiers and equipment add to the max, and a percent factor
/// on the effective max. The current value never reads above the effective max.
/// </summary>
public class ComplexCharacterStat : BaseCharacterStat
{
	public int maxValueRaw;
	public int factor;
	public int constant;
	public int effectiveMaxFactor;

	public int Base
	{
		get { return BaseValue; }
		set { BaseValue = value; }
	}

	private CharacterProperty Prop
	{
		get { return SingletonMonoBehaviour<CharacterModel>.Instance.GetPropertyInfo(property); }
	}

	[NonSerializedProperty]
	public override int MaxValue
	{
		get
		{
			var prop = Prop;
			int max = (BaseValue + maxValueRaw) * (100 + factor) / 100 + constant;
			return UnityEngine.Mathf.Clamp(max, prop.minValue, prop.maxValue);
		}
	}

	[NonSerializedProperty]
	public override int EffectiveMaxValue
	{
		get { return UnityEngine.Mathf.Max(0, MaxValue * (100 + effectiveMaxFactor) / 100); }
	}

	[NonSerializedProperty]
	public override int CurrentValue
	{
		get { return UnityEngine.Mathf.Clamp(valueRaw, Prop.minValue, EffectiveMaxValue); }
	}

	[NonSerializedProperty]
	public override float CurrentValueNormalized
	{
		get
		{
			int max = EffectiveMaxValue;
			return max == 0 ? 0f : (float)CurrentValue / max;
		}
	}

	public override void ChangeFactor(int change)
	{
		int oldMax = MaxValue;
		factor += change;
		FollowMax(oldMax);
	}

	public override void ChangeConstant(int change)
	{
		int oldMax = MaxValue;
		constant += change;
		FollowMax(oldMax);
	}

	public override void ChangeMaxValueRaw(int change)
	{
		int oldMax = MaxValue;
		maxValueRaw += change;
		FollowMax(oldMax);
	}

	public override void ChangeEffectiveMaxFactor(int change)
	{
		effectiveMaxFactor += change;
	}

	public override void ClearFactorAndConstant()
	{
		int oldMax = MaxValue;
		factor = 0;
		constant = 0;
		effectiveMaxFactor = 0;
		FollowMax(oldMax);
	}

	public override void ClearRawValue()
	{
		valueRaw = 0;
		maxValueRaw = 0;
	}

	/// <summary>
	/// A stat flagged ChangeWithMaxValue moves its current value by as much as its max moved.
	/// </summary>
	private void FollowMax(int oldMax)
	{
		if (Prop.HasFlag(ChrPropertyFlags.ChangeWithMaxValue))
		{
			valueRaw += MaxValue - oldMax;
		}
	}
}
