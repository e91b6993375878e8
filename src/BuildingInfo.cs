/*
 * Plain data for one building type: text IDs, progress and cost, materials, count limit, required
 * buildings and tech flags, and base properties, with no behavior.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class BuildingInfo
{
    public int ID;
    public int NameID;
    public int DescID;
    public int SummaryID;
    public int category;
    public PanelEnum panelEnum;
    public int TotalProgress;
    public int Cost;
    public Dictionary<string, int> MaterialMap;
    public int MaxCount;
    public bool Damaged;
    public int SortID;
    public int[] RelyBuildings;
    public List<string> RelyTechFlags;
    public int RecipeType;
    public string DecorationAmountTech;
    public Dictionary<string, int> BasicPropertyMap = null;
}
