/// <summary>
/// Shows the player's bar, the enemy's bar and the drink count for the game map. Init hands this
/// panel to the map, Show resets the view, and the map then pushes values in through the setters
/// each frame.
/// </summary>
public class DrunkGameUI : PanelBase
{
    public override void UnInit() { }

    public override void Init(params object[] args)
    {
        // The map's LateUpdate uses this reference to update the view.
        SingletonMonoBehaviour<DrunkGameMap>.Instance.ui = this;
    }

    public override void Show(params object[] args)
    {
        ResetView();
    }

    public override void Refresh(params object[] args) { }

    public override void Hide() { }

    public void ResetView()
    {
        // Sliders take fractions, so 1 means full.
        mContainer[UIElement.DrunkBar].Slider.value = 1f;
        mContainer[UIElement.EnemyDrunkBar].Slider.value = 1f;
        mContainer[UIElement.DrinkCountText].Text.text = "0";
    }

    public void SetDrunkBar(float value)
    {
        mContainer[UIElement.DrunkBar].Slider.value = value;
    }

    public void SetEnemyDrunkBar(float value)
    {
        mContainer[UIElement.EnemyDrunkBar].Slider.value = value;
    }

    public void SetDrinkCount(int value)
    {
        // Concatenating with an empty string turns the count into text.
        mContainer[UIElement.DrinkCountText].Text.text = value + "";
    }

    private class UIElement
    {
        public const string DrunkBar = "DrunkBar";
        public const string EnemyDrunkBar = "EnemyDrunkBar";
        public const string DrinkCountText = "DrinkCountText";
    }
}
