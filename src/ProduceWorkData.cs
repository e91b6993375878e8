/*
 * Data record of a ChrID's production progress on a recipe.
 */
using UnityEngine;

public class ProduceWorkData
{
    public int ChrID;

    public float CheckTime;
    public float CurrentWorkAmount;

    public int RecipeID;
}
