/// <summary>
/// 物品品质信息: the weight of the quality in random rolls and one factor per QualityEffect.
/// </summary>
public class ItemQualityInfo
{
    public int NameID;
    public int Weight;
    public float[] EffectFactors;

    public float GetEffectFactor(QualityEffect effect)
    {
        return EffectFactors != null && (int)effect < EffectFactors.Length ? EffectFactors[(int)effect] : 1f;
    }

    public string GetName()
    {
        return Singleton<LocalizationManager>.Instance.GetText(NameID);
    }
}
