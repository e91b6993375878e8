/// <summary>
/// The class rooms, where members write down the martial skill they train.
/// </summary>
public class ClassRoomModel : ModelBase<ClassRoomModel>
{
    /// <summary>
    /// The martial skill the member can write, or null.
    /// </summary>
    public string CanWrite(int buildingID, int chrID)
    {
        return CharacterModel.Instance.GetChrByID(chrID).GetTrainingMartialID();
    }

    public void ScheduleChr(int buildingID, int chrID)
    {
        CharacterModel.Instance.ScheduleChr(chrID, (int)DispatchType.Writing, buildingID);
    }
}
