/*
 * Data record for an item in production: state code, accumulated work, recipe.
 */
using UnityEngine;

public class ProducingProduct
{
    public int State;
    public float CurrentWorkAmount;
    public int RecipeID;

}
