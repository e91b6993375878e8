using Xunit;

public class BattleTests : GameTest
{
    private static UIManager UI => UIManager.Instance;

    [Fact]
    public void ProjectileEditorAddsRenamesAndSavesAProjectile()
    {
        StartGame();
        var panel = UI.OpenUnique(PanelEnum.EditorProjectile);
        panel.Container["AddBtn"].Button.OnPointerClick(null);
        var name = panel.Container["NameInputField"].InputField;
        name.text = "袖箭";
        name.onEndEdit.Invoke(name.text);
        panel.Container["SaveBtn"].Button.OnPointerClick(null);

        // Revert reloads the saved file: the new projectile stays, an unsaved edit goes.
        ProjectileModel.Instance.GetProjectileInfo(1).Name = "x";
        panel.Container["RevertBtn"].Button.OnPointerClick(null);
        Assert.Equal("袖箭", ProjectileModel.Instance.GetProjectileInfo(1).Name);
        Assert.Equal(2, ProjectileModel.Instance.mGameData.NextID);
    }
}
