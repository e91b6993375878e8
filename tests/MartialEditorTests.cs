/*
 * Drives the martial-skill editor and the panels it opens for avatar animations, attack and
 * defence effects, projectiles and language texts. Then it checks what reached MartialSkillModel,
 * either after M.Reset or after Clear and StartGame, which shows whether a change was saved and
 * not just held by a panel. Sub-editors are found with GetUniquePanel after a button opens them.
 * Their OK callbacks pass results back to the panel that opened them, and several tests check that
 * the original object is unchanged.
 */
using System.Collections.Generic;
using Xunit;

public class MartialEditorTests : GameTest
{
    private static MartialSkillModel M => MartialSkillModel.Instance;

    private static void Click(TransformContainer c, string name) => c[name].Button.OnPointerClick(null);

    // Opens the martial-skill editor with the skill picked in its list.
    private static TransformContainer OpenSkillEditor(string skillID)
    {
        var c = UIManager.Instance.OpenUnique(PanelEnum.EditorMartialSkill).Container;
        var list = c["MartialSkillItemList"].ItemList;
        for (int i = 0; i < list.Count; i++)
        {
            // Every row is set, not just the match, so a row left ticked by an earlier open is
            // turned off; only rows whose ID text matches end up ticked.
            c[list.GetItem(i)]["Toggle"].Toggle.isOn = c[list.GetItem(i)]["MartialSkillID"].Text.text == skillID;
        }
        return c;
    }

    [Fact]
    public void SkillEditorAddsASkillWithATypeAndAMoveAndSavesIt()
    {
        StartGame();
        var panel = UIManager.Instance.OpenUnique(PanelEnum.EditorMartialSkill);
        var c = panel.Container;
        Click(c, "AddSkillBtn");
        var list = c["MartialSkillItemList"].ItemList;
        // After one add the list has three rows; the new skill is the last one, with ID martial2.
        Assert.Equal(3, list.Count);
        var item = c[list.GetItem(2)];
        Assert.Equal("martial2", item["MartialSkillID"].Text.text);
        item["Toggle"].Toggle.isOn = true;
        Assert.Equal("martial2", c["IDInputField"].InputField.text);

        // Ticking the fist type adds its move trees; a move is added under the normal root.
        c[c["TypeItemList"].ItemList.GetItem((int)MartialSkillType.Fist)].Toggle.isOn = true;
        var tree = c["NormalMovesTree"].GetComponent<TreeView>();
        // The Fist type gives the normal-moves tree a single root, which is selected before the
        // add.
        tree.Select(Assert.Single(tree.mRootNodes));
        Click(c, "AddNormalMovesBtn");
        Click(c, "SaveMartialBtn");

        // M.Reset reloads from the saved data: one type, Fist, and one move of that type, whose
        // default name is the placeholder text followed by its ID.
        M.Reset();
        var info = M.GetSkillInfoByID("martial2");
        Assert.Equal(new[] { (int)MartialSkillType.Fist }, info.TypeList);
        int moveID = Assert.Single(info.NormalMovesListMap[(int)MartialSkillType.Fist]);
        Assert.Equal((int)MartialSkillType.Fist, info.GetMovesInfo(moveID).SkillType);
        Assert.Equal("招式名称" + moveID, info.GetMovesText(moveID, "Name"));
    }

    [Fact]
    public void AvatarEditorAddsAnAnimationWithAnEffectAndOKReturnsItToTheSkillEditor()
    {
        StartGame();
        var skillEditor = OpenSkillEditor("changquan");
        // The Idle row's anim button opens the avatar editor on the skill.
        var idleRow = skillEditor[skillEditor["root/bg/ContentRoot/BasicInfoRoot/AnimRoot"].ItemList.GetItem(0)];
        Click(idleRow, "AnimIDBtn");
        var c = UIManager.Instance.GetUniquePanel(PanelEnum.EditorCharacterAvatar).Container;
        Assert.Equal(10, c["AnimItemList"].ItemList.Count);
        Click(c, "AnimAddBtn");
        // Ten animations exist, so the added one gets ID 11.
        Assert.Equal("11", c["AnimIDInputField"].InputField.text);
        var clip = c["ClipNameInputField"].InputField;
        // Only onEndEdit is invoked here and the field text is never set, so the field showing the
        // clip name later comes from Revert redrawing it.
        clip.onEndEdit.Invoke("changquan_kick");
        Click(c, "AddEffectBtn");
        Click(c, "SaveBtn");
        // Revert brings back the saved clip name and redraws it, in the skill the skill editor holds.
        clip.onEndEdit.Invoke("typo_clip");
        Click(c, "RevertBtn");
        Assert.Equal("changquan_kick", clip.text);
        Click(c, "OKBtn");
        Click(skillEditor, "SaveMartialBtn");
        // The OK callback set the Idle animation on the skill editor's skill, which is the model's.
        Assert.Equal(11, M.GetSkillInfoByID("changquan").CommonAnimIDMap[(int)AvatarAnimType.Idle]);

        // Loading the skill again shows that the animation, its clip name and its single effect
        // reached the saved data.
        var info = M.LoadSkillInfoByID("changquan");
        Assert.Equal(11, info.CommonAnimIDMap[(int)AvatarAnimType.Idle]);
        Assert.Equal("changquan_kick", info.GetAnimInfo(11).ClipName);
        Assert.Equal("changquan_kick_fx.prefab", Assert.Single(info.GetAnimInfo(11).EffectList).Name);
    }

    [Fact]
    public void AttackEffectEditorReturnsTheEditedCopyOnOK()
    {
        StartGame();
        var effect = M.GetSkillInfoByID("changquan").AttackEffectList[0];
        AttackEffect edited = null;
        var panel = UIManager.Instance.OpenUnique(PanelEnum.EditorAttackEffect, effect, (System.Action<AttackEffect>)(e => edited = e));
        var c = panel.Container;
        c["TypeRoot"]["Dropdown"].Dropdown.value = (int)AttackEffectType.Disarm;
        var level = c["LevelInputField"].InputField;
        level.text = "3";
        level.onEndEdit.Invoke(level.text);
        Click(c, "OKBtn");
        // OK returns a different object, and the original keeps its HPDamage type.
        Assert.NotSame(effect, edited);
        Assert.Equal(AttackEffectType.HPDamage, effect.EffectType);
        Assert.Equal(AttackEffectType.Disarm, edited.EffectType);
        // After the switch to Disarm, the copy has no EffectValue or ModifierID.
        Assert.Null(edited.EffectValue);
        Assert.Null(edited.ModifierID);
        Assert.Equal(3, edited.RequiredLevel);
    }

    [Fact]
    public void DefenceEffectEditorSetsTheMoveTypesItAnswers()
    {
        StartGame();
        var effect = M.GetSkillInfoByID("jichuwugong").DefenceEffectMap["Dodge"][0];
        DefenceEffect edited = null;
        var panel = UIManager.Instance.OpenUnique(PanelEnum.EditorDefenceEffect, MartialSkillType.Dodge, effect, (System.Action<DefenceEffect>)(e => edited = e));
        var c = panel.Container;
        c[c["AffectTypeRoot"]["ItemList"].ItemList.GetItem((int)MartialSkillType.Sword)].Toggle.isOn = true;
        Click(c, "OKBtn");
        Assert.Equal(new List<int> { (int)MartialSkillType.Sword }, edited.AffectingTypes);
        // Only the returned copy gains Sword; the original's list stays empty, and the copy keeps
        // the effect type it was opened with.
        Assert.Empty(effect.AffectingTypes);
        Assert.Equal(DefenceEffectType.CounterAttack, edited.EffectType);
    }

    [Fact]
    public void ProjectileEditorAddsRenamesAndSavesAProjectile()
    {
        StartGame();
        var panel = UIManager.Instance.OpenUnique(PanelEnum.EditorProjectile);
        Click(panel.Container, "AddBtn");
        var name = panel.Container["NameInputField"].InputField;
        name.onEndEdit.Invoke("袖箭");
        Click(panel.Container, "SaveBtn");

        // Revert reloads the saved file: the new projectile stays, an unsaved edit and an
        // unsaved projectile go, from the list too.
        ProjectileModel.Instance.GetProjectileInfo(1).Name = "x";
        Click(panel.Container, "AddBtn");
        Click(panel.Container, "RevertBtn");
        // Two rows and NextID 2 show that the unsaved second add is gone, while the saved
        // projectile and its name remain.
        Assert.Equal(2, panel.Container["ProjectileItemList"].ItemList.Count);
        Assert.Equal("袖箭", ProjectileModel.Instance.GetProjectileInfo(1).Name);
        Assert.Equal(2, ProjectileModel.Instance.mGameData.NextID);
    }

    [Fact]
    public void TextEditorSavesASkillNameAndAnAttackEffectDescriptionForTheNextStart()
    {
        StartGame();
        var c = OpenSkillEditor("changquan");
        Click(c, "SkillNameIDBtn");
        var text = UIManager.Instance.GetUniquePanel(PanelEnum.EditorLanguageData).Container;
        var row = text[text["LanguageList"].ItemList.GetItem(0)];
        // Row 0 of the language list is the Simplified Chinese entry, which holds the skill's
        // current name.
        Assert.Equal("简体中文", row["Name"].Text.text);
        Assert.Equal("长拳", row["ValueInputField"].InputField.text);
        row["ValueInputField"].InputField.text = "太祖长拳";
        Click(text, "OKBtn");
        Assert.Equal("太祖长拳", c["SkillNameInputField"].InputField.text);

        Click(c[c["HitEffectList"].ItemList.GetItem(0)], "Button");
        var effect = UIManager.Instance.GetUniquePanel(PanelEnum.EditorAttackEffect).Container;
        // The attack-effect editor opens the same language panel, so the text reference from
        // before is still valid.
        Click(effect, "EditDescBtn");
        row = text[text["LanguageList"].ItemList.GetItem(0)];
        row["ValueInputField"].InputField.text = "拳劲更猛。";
        Click(text, "OKBtn");
        Assert.Equal("拳劲更猛。", effect["DescRoot"]["Desc"].Text.text);
        // Close on the text editor changes nothing.
        Click(c, "SkillDescIDBtn");
        text[text["LanguageList"].ItemList.GetItem(0)]["ValueInputField"].InputField.text = "x";
        Click(text, "CloseBtn");

        // Clear followed by StartGame reloads everything, so only values that were saved survive;
        // the description keeps its old text because Close threw away the "x".
        Clear();
        StartGame();
        var info = M.GetSkillInfoByID("changquan");
        Assert.Equal("太祖长拳", info.GetName());
        Assert.Equal("大开大合的拳法。", info.GetDesc());
        Assert.Equal("拳劲更猛。", info.AttackEffectList[0].GetDesc());
    }

    [Fact]
    public void RenamingASkillInItsEditorSavesItUnderTheNewID()
    {
        StartGame();
        var c = OpenSkillEditor("changquan");
        var id = c["IDInputField"].InputField;
        id.text = "taizuchangquan";
        // Ending the ID edit saves the skill under the new ID without a click on Save, and after
        // the restart the old ID is gone.
        id.onEndEdit.Invoke(id.text);

        Clear();
        StartGame();
        Assert.Null(M.GetSkillInfoByID("changquan"));
        Assert.Equal("长拳", M.GetSkillInfoByID("taizuchangquan").GetName());
    }
}
