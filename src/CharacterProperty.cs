/*
 * Describes one character property: its category, flag and usage bit sets, localized name and
 * description, value bounds and limits, and the properties it affects.
 */
using System.Collections.Generic;

public class CharacterProperty {

    public ChrPropertyCategory category;

    public CharacterPropertyType property;

    public ChrPropertyFlags flags;

    public ChrPropertyUsage usages;

    public int NameID;

    public int DescID;

    public string ValueFormat;

    public int minValue;

    public int maxValue;

    public int LowerLimit;

    public int UpperLimit;

    public int ValueFactor;

    public int StartValue;

    public List<CharacterPropertyType> effectProperties;

    public bool HasFlag(ChrPropertyFlags checkFlag) {
        // True only when every bit of checkFlag is set, so a combined mask needs all its bits, and
        // a zero mask always returns true.
        return (this.flags & checkFlag) == checkFlag;
    }

    public bool HasUsage(ChrPropertyUsage usage) {
        return (this.usages & usage) == usage;
    }

    public string GetName() {
        return Singleton<LocalizationManager>.Instance.GetText(NameID);
    }

    public string GetDesc() {
        return Singleton<LocalizationManager>.Instance.GetText(DescID);
    }
}
