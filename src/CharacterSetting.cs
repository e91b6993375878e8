/*
 * Holds one character setting as plain public fields: weight, skill, martial skill and equipment
 * maps, banned jobs, gender flag, natures and characteristic lists.
 */
using System.Collections.Generic;

public class CharacterSetting {
    public int ID;

    public string Name;

    public int DescID;

    public int Weight;

    public List<AdditionalProperty> Properties;

    public Dictionary<int, int> SkillMap;

    public Dictionary<string, int> MartialSkillMap;

    public Dictionary<int, ItemData> EquipMap;

    public List<int> BanJobs;

    public int GenderFlag;

    public List<int> NatureList;

    public List<int> ExclusiveCharacteristics;

    public List<int> InclusiveCharacteristics;
}
