/*
 * Holds one character nature's settings; its name and description IDs are turned into text by the
 * LocalizationManager singleton on each call.
 */
using System.Collections.Generic;

public class CharacterNature {

    public int NameID;
    public int DescID;

    public int[] MoralInterval;
    public int TalkID;
    public int RejectItemID;

    public Dictionary<int, float> NatureTalkChanceMap;

    public string GetName() {
        return Singleton<LocalizationManager>.Instance.GetText(NameID);
    }

    public string GetDesc() {
        return Singleton<LocalizationManager>.Instance.GetText(DescID);
    }
}
