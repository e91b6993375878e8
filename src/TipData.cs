/*
 * Holds one active tip and renders its text: an Amount of -1 gives the bare localized description,
 * and any other Amount is formatted into it.
 */
using System;
using System.Collections.Generic;

public class TipData
{
    public int Type;
    public int Amount;
    public Dictionary<int, bool> SubItemMap;

    public string ToDesc()
    {
        if (Amount == -1)
        {
            return TipsModel.Instance.GetTipDescByType(Type);
        }
        using (Zstring.Block())
        {
            return (string) Zstring.Format(TipsModel.Instance.GetTipDescByType(Type), (Zstring) Amount);
        }
    }
}
