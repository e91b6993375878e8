/*
 * Plain data holders for the smithy: per-building forge state saved as user data and keyed by
 * building ID, plus tuning tables loaded as game data.
 */
using DG.Tweening;
using System.Collections.Generic;

public class SmithyData
{
    public int ID;
    public int ChrID;
    public bool Fired;

    public int EquipType;
    public int CurrentTemperature;
    public int BaseTemperature;
    public int MaxTemperature;

    public int Hardness;
    public int Weight;
    public int Tenacity;

    public int FirstMaterialCount;
    public int SecondMaterialCount;
    /// <summary>
    /// One value per forged part; SmithyModel creates this array with length 3, and the forging
    /// code uses indices 0 to 2.
    /// </summary>
    public float[] PartValues;

    public int PerfectForgeValue;

    public Dictionary<string, int> FirstMaterialMap;
    public Dictionary<string, int> SecondMaterialMap;

    /// <summary>
    /// Returns a forging session to unfired with zeroed stats, keeping ID, ChrID and EquipType;
    /// both maps and PartValues must be non-null, as AddBuilding creates them.
    /// </summary>
    public void Reset()
    {
        Fired = false;
        MaxTemperature = 0;
        CurrentTemperature = 0;
        BaseTemperature = 0;
        MaxTemperature = 0;
        Hardness = 0;
        Weight = 0;
        Tenacity = 0;
        FirstMaterialCount = 0;
        SecondMaterialCount = 0;
        PerfectForgeValue = 0;
        FirstMaterialMap.Clear();
        SecondMaterialMap.Clear();
        for (int i = 0; i < PartValues.Length; i++)
        {
            PartValues[i] = 0;
        }
    }
}

public class SmithyUserData
{
    public Dictionary<int, SmithyData> SmithyDataMap;
}

public class SmithyGameData
{
    public int CoalTemperature;
    public float MaxTemperatureRatio;

    public int MaxFirstMaterialCount;
    public int MaxSecondMaterialCount;

    public string[] FirstMaterialTable;
    public string[] SecondMaterialTable;
    /// <summary>
    /// Indexed by EquipType minus 2.
    /// </summary>
    public string[] ProductTable;
    /// <summary>
    /// Deviation thresholds read in order by OverSmithing; each one exceeded lowers the quality
    /// level by one.
    /// </summary>
    public int[] QualityInterval;
    /// <summary>
    /// Indexed by Smithing skill level to scale stamina costs.
    /// </summary>
    public float[] StaminaCostRatioTable;

    public Dictionary<string, SmithyOperation> OperationMap;

    /// <summary>
    /// Indexed by Smithing skill level; the chance of a one-level quality bonus.
    /// </summary>
    public List<float> ExtraQualityChance;
}
