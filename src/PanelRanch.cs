/*
 * Panel whose lifecycle overrides (Init, Show, Refresh, Hide, UnInit) all do nothing, so it loads
 * no data of its own.
 */
using UnityEngine;

public class PanelRanch : PanelBase
{
    public override void Init(params object[] args)
    {

    }

    public override void Show(params object[] args)
    {

    }

    public override void Refresh(params object[] args)
    {

    }

    public override void Hide()
    {

    }

    public override void UnInit()
    {

    }
}
