using UnityEngine;
using Xunit;

public class TechTests : GameTest
{
    private static TechnologyModel Tech => TechnologyModel.Instance;

    private static Character NewGame()
    {
        StartGame();
        EventDispatcher.Broadcast("LoadUserData", 0);
        var chr = CharacterModel.Instance.AddChrFromInfo("hero");
        CharacterModel.Instance.AddPlayerChr(chr);
        return chr;
    }

    [Fact]
    public void ResearchAdvancesWithItsResearchersAndItsEffectsShowOnceFinished()
    {
        var chr = NewGame();
        Assert.Equal(ResearchStatus.Unlocked, Tech.GetResearchDataById("Farming").status);
        Assert.Equal(ResearchStatus.Locked, Tech.GetResearchDataById("Mining").status);
        Assert.Equal(4, Tech.GetValue("farm_capacity"));
        Assert.False(Tech.GetFlag("farm_irrigation"));

        ItemModel.Instance.AddMoney(100 - ItemModel.Instance.GetMoney());
        Assert.True(Tech.CanResearch("Farming"));
        Tech.StartResearch("Farming");
        Tech.SetCurResearch("Farming");
        Tech.ScheduleChr(0, chr.ID);
        Assert.Equal(90, ItemModel.Instance.GetMoney());
        Assert.Equal(DispatchType.Technology, SchoolModel.Instance.GetWorkData(chr.ID).Dispatch);

        Frames(2, 1f);
        var farming = Tech.GetResearchDataById("Farming");
        Assert.Equal(ResearchStatus.OnDeveloping, farming.status);
        Assert.InRange(farming.Progress, 0.1f, 99);

        for (int i = 0; i < 1000 && farming.status != ResearchStatus.Completed; i++)
        {
            Frames(1, 1f);
        }
        Assert.Equal(ResearchStatus.Completed, farming.status);
        Assert.Equal(ResearchStatus.Unlocked, Tech.GetResearchDataById("Mining").status);
        Assert.Equal(6, Tech.GetValue("farm_capacity"));
        Assert.True(Tech.GetFlag("farm_irrigation"));
        Assert.Null(Tech.GetCurResearch());
        Assert.Empty(Tech.GetResearchChrList());
    }

    [Fact]
    public void ResearchNeedsTheMoneyItCosts()
    {
        NewGame();
        ItemModel.Instance.AddMoney(5 - ItemModel.Instance.GetMoney());
        Assert.False(Tech.CanResearch("Farming"));
    }
}
