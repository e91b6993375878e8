/*
 * Describes one stat change on a character property and turns it into display text. GetName looks
 * up the property's info from CharacterModel. GetDetail and GetDescDetail scale the amount, pick a
 * format by sign and by IsFactor, and fill it in using GetName.
 */
using System;
using Custom;

public class AdditionalProperty
{
	public PropertyEffectType effectType;

	public CharacterPropertyType property;
	
	public bool IsFactor;

	public VariableValue Value;

	/// <summary>
	/// For Add and AddEffective on a property flagged ComplexStat, a fixed suffix is appended to
	/// the name. Every other case returns the plain name.
	/// </summary>
	public string GetName()
	{
		switch (effectType)
		{
			case PropertyEffectType.Add:
			case PropertyEffectType.AddEffective:
			{
				var info = SingletonMonoBehaviour<CharacterModel>.Instance.GetPropertyInfo(property);
				if (info.HasFlag(ChrPropertyFlags.ComplexStat))
				{
					return info.GetName() + "上限";
				}

				return info.GetName();
			}
			case PropertyEffectType.Restore:
			{
				var info = SingletonMonoBehaviour<CharacterModel>.Instance.GetPropertyInfo(property);
				return info.GetName();
			}
			default:
			{
				var info = SingletonMonoBehaviour<CharacterModel>.Instance.GetPropertyInfo(property);
				return info.GetName();
			}
		}
	}

	public string GetDetail()
	{
		return GetDetail(Value.GetValue());
	}

	/// <summary>
	/// A flat value is divided by ValueFactor before the sign test, using integer division: -50
	/// with factor 100 becomes 0 and takes the non-positive format. A ValueFactor of zero throws.
	/// The Negative flag swaps which colour tag goes with positive values.
	/// </summary>
	public string GetDetail(int value)
	{
		var sb = Util.GetStringBuilder();
		string fmt;
		var info = SingletonMonoBehaviour<CharacterModel>.Instance.GetPropertyInfo(property);

		if (!IsFactor)
		{
			value /= info.ValueFactor;
			
			if (!info.HasFlag(ChrPropertyFlags.Negative))
			{
				fmt = value > 0 ? "<color=#A8E283>{0} +{1}</color>" : "<color=#FF4F4F>{0} {1}</color>";
			}
			else
			{
				fmt = value > 0 ? "<color=#FF4F4F>{0} +{1}</color>" : "<color=#A8E283>{0} {1}</color>";
			}
		}
		else
		{
			if (!info.HasFlag(ChrPropertyFlags.Negative))
			{
				fmt = value > 0 ? "<color=#A8E283>{0} +{1}%</color>" : "<color=#FF4F4F>{0} {1}%</color>";
			}
			else
			{
				fmt = value > 0 ? "<color=#FF4F4F>{0} +{1}%</color>" : "<color=#A8E283>{0} {1}%</color>";
			}
		}

		// The string is read out before the builder is passed to RecycleStringBuiler, and the
		// builder is not touched after that.
		sb.AppendFormat(fmt, GetName(), value.ToString());
		var str =sb.ToString();
		Util.RecycleStringBuiler(sb);
		return str;
	}

	public string GetDescDetail(int value)
	{
		var sb = Util.GetStringBuilder();
		string fmt;
		var info = SingletonMonoBehaviour<CharacterModel>.Instance.GetPropertyInfo(property);
		if (!IsFactor)
		{
			value /= info.ValueFactor;
			fmt = value > 0 ? "增加{1}点{0}" : "减少{1}点{0}";
		}
		else
		{
			fmt = value > 0 ? "增加{1}%{0}" : "减少{1}%{0}";
		}

		// The format's verb already carries the direction, so only the absolute amount is printed.
		sb.AppendFormat(fmt,GetName(), ((int)Math.Abs(value)).ToString());
		var str =sb.ToString();
		Util.RecycleStringBuiler(sb);
		return str;
	}
}
