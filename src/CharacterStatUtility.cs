/// <summary>
/// The stat rules: how an additional property acts on a character's stats, and the rebuild of the
/// factors and constants from what the character wears.
/// </summary>
public class CharacterStatUtility : Singleton<CharacterStatUtility>
{
    /// <summary>
    /// Add raises a max by a constant or a percent factor (nothing on a plain stat), AddEffective
    /// raises the effective max by a percent, Restore gives back current value (a percent of the
    /// effective max with IsFactor), times over (a negative count takes an Add back).
    /// </summary>
    public void ApplyProperty(Character chr, AdditionalProperty addProperty, int times)
    {
        var stat = chr.GetStat(addProperty.property);
        int value = addProperty.Value.GetValue() * times;
        switch (addProperty.effectType)
        {
            case PropertyEffectType.Add:
                if (addProperty.IsFactor)
                {
                    stat.ChangeFactor(value);
                }
                else
                {
                    stat.ChangeConstant(value);
                }
                break;
            case PropertyEffectType.AddEffective:
                stat.ChangeEffectiveMaxFactor(value);
                break;
            case PropertyEffectType.Restore:
                stat.ChangeCurrentRawValue(addProperty.IsFactor ? stat.EffectiveMaxValue * value / 100 : value);
                break;
        }
    }

    /// <summary>
    /// Clears every factor and constant and applies the equipped items' properties again.
    /// </summary>
    public void UpdateAllStat(Character chr)
    {
        foreach (var stat in chr.ComplexStats.Values)
        {
            stat.ClearFactorAndConstant();
        }
        foreach (var itemID in chr.EquipMap.Values)
        {
            var itemData = SingletonMonoBehaviour<ItemModel>.Instance.GetItemDataByID(itemID);
            var info = SingletonMonoBehaviour<ItemModel>.Instance.GetItemInfoByID(itemData.InfoID);
            if (info.AddProperties != null)
            {
                foreach (var addProperty in info.AddProperties)
                {
                    if (addProperty.effectType != PropertyEffectType.Restore)
                    {
                        ApplyProperty(chr, addProperty, 1);
                    }
                }
            }
        }
    }
}
