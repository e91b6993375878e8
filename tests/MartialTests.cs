/*
 * Checks martial-skill rules on a new save. It covers which skills are already collected, rank
 * thresholds by level, and which moves a character can draw at a given skill level. It also checks
 * what the martial info panel shows for changquan.
 */
using System.Collections.Generic;
using Xunit;

public class MartialTests : GameTest
{
    private static MartialSkillModel M => MartialSkillModel.Instance;

    [Fact]
    public void ANewSaveKnowsTheBasicSkillsAndCollectsOthersOnce()
    {
        NewGame();
        // A new save knows the basic skills only.
        Assert.True(M.HasCollectMartial("jichuwugong"));
        Assert.False(M.HasCollectMartial("changquan"));
        Assert.True(M.CollectMartialSkill("changquan"));
        Assert.False(M.CollectMartialSkill("changquan"));
        var fist = new List<MartialSkillInfo>();
        M.GetCollectedSkillIDList(fist, (int)MartialSkillType.Fist);
        // After changquan is collected, two collected skills have the Fist type and one has the
        // Force type.
        Assert.Equal(2, fist.Count);
        var force = new List<MartialSkillInfo>();
        M.GetCollectedSkillIDList(force, (int)MartialSkillType.Force);
        Assert.Single(force);
    }

    [Fact]
    public void LevelsGiveRanksAndOpenMoves()
    {
        NewGame();
        // The rank boundary lies between levels 10 and 11; 500, the maximum level, gives rank 2.
        Assert.Equal(0, M.GetSkillRankByLevel(10));
        Assert.Equal(1, M.GetSkillRankByLevel(11));
        Assert.Equal(2, M.GetSkillRankByLevel(500));
        Assert.Equal(500, M.GetMaxSkillLevel());

        // The farmer fights unarmed: his attack skill is the one in the fist slot.
        var chr = CharacterModel.Instance.AddChrFromInfo("farmer");
        var data = new MartialSkillData { ID = "changquan", Level = 0 };
        // The skill data is put straight into the character's maps and the Fist slot, bypassing
        // learning.
        chr.MartialSkillMap[data.ID] = data;
        chr.EquipMartialSkillMap[(int)MartialSkillType.Fist] = data.ID;
        Assert.Same(data, chr.GetAtkMartialSkill());
        // The active move needs level 1; normal moves of level 0 only are drawn.
        var moves = new List<KeyValuePair<string, int>>();
        chr.GetEquipedActiveMoves(moves);
        Assert.Empty(moves);
        data.Level = 1;
        // Raising the level to 1 unlocks exactly one active move.
        chr.GetEquipedActiveMoves(moves);
        Assert.Equal(new KeyValuePair<string, int>("changquan", 2), Assert.Single(moves));
        // Twenty draws all return level-0 moves, because those are the only normal moves open at
        // level 1.
        for (int i = 0; i < 20; i++)
        {
            Assert.Equal(0, data.GetRandomNormalMove((int)MartialSkillType.Fist).Level);
        }
        Assert.Equal(0, chr.GetRank());
        // The character's rank follows the skill level: level 30 gives rank 1.
        data.Level = 30;
        Assert.Equal(1, chr.GetRank());
    }

    [Fact]
    public void PanelMartialInfoShowsTheSkill()
    {
        StartGame();
        var panel = UIManager.Instance.OpenUnique(PanelEnum.MartialInfo, M.GetSkillInfoByID("changquan"));
        var c = panel.Container;
        Assert.Equal("长拳", c["Root/TitleRoot/MartialName"].TextMeshProUGUI.text);
        Assert.Equal("二流", c["Root/TitleRoot/Grade"].TextMeshProUGUI.text);
        Assert.Equal("拳脚", c["Root/InfoRoot/TypeRoot/TypeInfo/Type"].TextMeshProUGUI.text);
        Assert.Equal(3, c["Root/InfoRoot/FactorInfo"].ItemList.Count);
        // The panel has three factor rows and one attack-effect row for changquan.
        Assert.Equal(1, c["Root/InfoRoot/AttackEffect"].ItemList.Count);
        // A modifier the defender gives itself shows its duration too.
        var defence = c[c["Root/InfoRoot/DefenceEffect"].ItemList.GetItem(0)];
        Assert.Equal("挡下内劲后，3回合内气势受挫。", defence["Value"].TextMeshProUGUI.text);
        Assert.Equal(1, c["Root/InfoRoot/ActiveMoves"].ItemList.Count);
        Assert.Equal(1, c["Root/InfoRoot/LearnPrerequisite"].ItemList.Count);
    }
}
