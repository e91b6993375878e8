/*
 * Drives the two-player HP sliders and turn markers. Show registers this panel with MeridianMap
 * and sizes both sliders to the map's MaxHP, after which the map calls SetTurn and SetHP.
 */
using MeridianGame;

public class MeridianUI : PanelBase
{
    public override void Init(params object[] args) { }

    public void SetTurn(Player player)
    {
        // Exactly one marker shows for Home or Away; any other Player value hides both.
        mContainer[UIElements.HomeTurn].Active = player == Player.Home;
        mContainer[UIElements.AwayTurn].Active = player == Player.Away;
    }

    public void SetHP(Player player, int hp)
    {
        switch (player)
        {
            case Player.Home:
                // Takes the raw hp, since the slider's maxValue is MaxHP.
                mContainer[UIElements.HomeHP].Slider.value = hp;
                break;
            case Player.Away:
                mContainer[UIElements.AwayHP].Slider.value = hp;
                break;
            default:
                break;
        }
    }

    public override void UnInit() { }

    public override void Show(params object[] args)
    {
        MeridianMap map = SingletonMonoBehaviour<MeridianMap>.Instance;
        map.ui = this;
        // The chained assignment sets maxValue before value, so a Unity slider does not clamp the
        // starting HP to an older, smaller maximum.
        mContainer[UIElements.HomeHP].Slider.value = mContainer[UIElements.HomeHP].Slider.maxValue = map.MaxHP;
        mContainer[UIElements.AwayHP].Slider.value = mContainer[UIElements.AwayHP].Slider.maxValue = map.MaxHP;
        mContainer[UIElements.HomeTurn].Active = false;
        mContainer[UIElements.AwayTurn].Active = false;
    }

    public override void Refresh(params object[] args) { }

    public override void Hide() { }

    public static class UIElements
    {
        public const string HomeHP = "HomeHP";
        public const string AwayHP = "AwayHP";
        public const string HomeTurn = "HomeTurn";
        public const string AwayTurn = "AwayTurn";
    }
}
