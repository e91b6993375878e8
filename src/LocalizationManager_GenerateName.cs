/*
 * Builds random names from the name data loaded in Init. A full name is a random surname followed
 * by a personal name drawn from the list for the given gender. Monk names join a generation prefix
 * with a random entry from the monk name list.
 */
using UnityEngine;

public partial class LocalizationManager 
{


    /// <summary>
    /// The generation is used directly as a key, so it must exist in MonkGenerationNameMap.
    /// </summary>
    public string GenerateMonkName(int generation)
    {
        string gen = mNameData.MonkGenerationNameMap[generation];
        string personalName = mNameData.MonkNameList.GetRandomValue<string>(); ;
        return gen + personalName;
    }

    public string GenerateChineseName(int gender)
    {
        string surname = GenerateSurname();
        string personalName = GeneratePersonalName(gender);
        return surname + personalName;
    }

    /// <summary>
    /// Unity's integer Random.Range excludes the upper bound, so the index is always within the
    /// list.
    /// </summary>
    public string GenerateSurname()
    {
        int index = Random.Range(0, mNameData.SurNameList.Count);
        return mNameData.SurNameList[index];
    }

    /// <summary>
    /// The gender number, converted to a string, is the key into NameMap.
    /// </summary>
    public string GeneratePersonalName(int gender)
    {
        string genderKey = gender.ToZstring();
        int index = Random.Range(0, mNameData.NameMap[genderKey].Count);
        return mNameData.NameMap[genderKey][index];
    }
}
