using UnityEngine;

/// <summary>
/// The new-school screen: the school's name and its leader's name. OK starts a new game.
/// </summary>
public class PanelCreateSchool : PanelBase
{
    /// <summary>
    /// The character info that the leader is made from.
    /// </summary>
    private const string LeaderInfoID = "hero";

    public override void Init(params object[] args)
    {
        mContainer["OKBtn"].SetButtonOnClick(OnOKBtnClick);
    }

    public override void UnInit()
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

    /// <summary>
    /// Every model's user data starts fresh (slot -1 is no save slot), then the leader and the
    /// school get their names before the new-game steps run.
    /// </summary>
    public void OnOKBtnClick()
    {
        string schoolName = mContainer["SchoolNameInputField"].InputField.text;
        string leaderName = mContainer["LeaderNameInputField"].InputField.text;
        SingletonMonoBehaviour<UIManager>.Instance.CloseAll();
        EventDispatcher.Broadcast<int>("LoadUserData", -1);
        var leader = CharacterModel.Instance.AddChrFromInfo(LeaderInfoID);
        leader.Surname = leaderName.Substring(0, Mathf.Min(1, leaderName.Length));
        leader.Name = leaderName.Substring(leader.Surname.Length);
        CharacterModel.Instance.AddPlayerChr(leader);
        var school = SchoolModel.Instance.mUserData;
        school.SchoolName = schoolName;
        school.LeaderSurname = leader.Surname;
        school.LeaderPersonalName = leader.Name;
        EventDispatcher.Broadcast("NewGameStepOne");
        EventDispatcher.Broadcast("NewGameStepTwo");
        SingletonMonoBehaviour<GlobalManager>.Instance.StartGame();
    }
}
