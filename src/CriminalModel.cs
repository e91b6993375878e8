/// <summary>
/// The school's criminal value, raised by crimes against alliances that punish them.
/// </summary>
public class CriminalModel : ModelBase<CriminalModel>
{
    /// <summary>
    /// The saved criminal value, which stays null until LoadUserData runs for a save slot.
    /// </summary>
    public CriminalUserData mUserData;

    public void Init(ILogService logService)
    {
        base.Init();
        mName = "Criminal";
        EventDispatcher.AddListener<int>("LoadUserData", LoadUserData);
        EventDispatcher.AddListener<int>("SaveGame", Save);
    }

    public void LoadUserData(int index)
    {
        // A slot without a criminal file starts at a criminal value of 0.
        mUserData = Singleton<DataManager>.Instance.Load<CriminalUserData>(mName, DataType.User, index) ?? new CriminalUserData();
    }

    public void Save(int index)
    {
        Singleton<DataManager>.Instance.Save(mName, mUserData, DataType.User, index);
    }

    public void AddCriminalValue(int value)
    {
        // No bound is applied, so a negative value lowers the total and the total can drop below
        // zero.
        mUserData.CriminalValue += value;
    }
}
