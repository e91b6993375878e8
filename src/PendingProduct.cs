/*
 * Data record for queued production: recipe, planned amount, repeat flag.
 */
using UnityEngine;

public class PendingProduct
{
    public int RecipeID;

    public int PlannedAmount;

    public bool Repeat;
    
}
