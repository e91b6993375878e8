/*
 * Holds one character stat as an unbounded raw integer and works out its shown forms each time
 * they are read. Each getter looks up the stat's CharacterProperty from the CharacterModel
 * singleton by its property type, so SetPropertyType must be called before any value is read. Raw
 * changes and sets add up with no limit, while the factor, constant and max methods do nothing in
 * this class.
 */
using System.Text;

public class BaseCharacterStat : ICharacterStat
{
	public StatType statType;
	protected CharacterPropertyType property;
	protected int BaseValue;
	/// <summary>
	/// Kept unclamped. Clamping happens only when CurrentValue is read, so raw changes can push it
	/// past the property range, and later changes start from there.
	/// </summary>
	public int valueRaw;

	/// <summary>
	/// 获取当前属性值
	/// </summary>
	[NonSerializedProperty]
	public virtual int CurrentValue
	{
		get
		{
			CharacterProperty prop = SingletonMonoBehaviour<CharacterModel>.Instance.GetPropertyInfo(property);
			// With a range of 0 to 100, for example, a raw value of 150 reads as 100 and -20 reads
			// as 0.
			return UnityEngine.Mathf.Clamp(valueRaw, prop.minValue, prop.maxValue);
		}
	}

	/// <summary>
	/// 获取当前设定的最大值
	/// </summary>
	[NonSerializedProperty]
	public virtual int MaxValue
	{
		get
		{
			return int.MaxValue;
		}
	}

	/// <summary>
	/// 获取当前属性值的上限值
	/// </summary>
	[NonSerializedProperty]
	public virtual int EffectiveMaxValue
	{
		get
		{
			return int.MaxValue;
		}
	}

	/// <summary>
	/// 当前属性值占总值的比例
	/// </summary>
	[NonSerializedProperty]
	public virtual float CurrentValueNormalized
	{
		get
		{
			CharacterProperty prop = SingletonMonoBehaviour<CharacterModel>.Instance.GetPropertyInfo(property);
			// Divides by the property's maxValue, not by MaxValue, so a value of 50 with a
			// maxValue of 100 gives 0.5.
			return (float)CurrentValue / prop.maxValue;
		}
	}

	/// <summary>
	/// 获取当前实际数值的字符串表达
	/// </summary>
	[NonSerializedProperty]
	public virtual string ValueString
	{
		get
		{
            System.Text.StringBuilder sb = Custom.Util.GetStringBuilder();
            CharacterProperty prop = SingletonMonoBehaviour<CharacterModel>.Instance.GetPropertyInfo(property);
            string value = (CurrentValue / prop.ValueFactor).ToZstring();
            string result = sb.AppendFormat(prop.ValueFormat, value).ToString();
            // The builder comes from a shared pool and goes back only after ToString has copied
            // its text.
            Custom.Util.RecycleStringBuiler(sb);
            return result;
		}
	}

	[NonSerializedProperty]
	public virtual string ValueZstring
	{
		get
		{
			using (Zstring.Block())
			{
				CharacterProperty prop = SingletonMonoBehaviour<CharacterModel>.Instance.GetPropertyInfo(property);
				return Zstring.Format(prop.ValueFormat, CurrentValue / prop.ValueFactor);
			}
		}
	}

	public virtual void ChangeFactor(int change)
	{
		
	}

	public virtual void ChangeConstant(int change)
	{
		
	}

	public virtual void ChangeCurrentRawValue(int change)
	{
		valueRaw += change;
	}

	public virtual void SetCurrentRawValue(int value)
	{
		valueRaw = value;
	}

	public virtual void ChangeMaxValueRaw(int change)
	{
		
	}

	public virtual void ChangeEffectiveMaxFactor(int change)
	{
		
	}

	public virtual void ClearFactorAndConstant()
	{
		
	}

	public virtual void ClearRawValue()
	{
		valueRaw = 0;
	}

	public void SetBaseValue(int baseValue)
	{
		BaseValue = baseValue;
	}

	/// <summary>
	/// 设置属性类型
	/// </summary>
	/// <param name="propertyType"></param>
	public void SetPropertyType(CharacterPropertyType propertyType)
	{
		property = propertyType;
	}
}
