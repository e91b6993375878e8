/// <summary>
/// The training rooms, where members practise the martial skill they train.
/// </summary>
public class TrainingRoomModel : ModelBase<TrainingRoomModel>
{
    /// <summary>
    /// The martial skill the member trains, or null.
    /// </summary>
    public string GetNeedTrainMartialID(int chrID)
    {
        return CharacterModel.Instance.GetChrByID(chrID).GetTrainingMartialID();
    }

    public void ScheduleChr(int buildingID, int chrID, string martialID)
    {
        CharacterModel.Instance.GetChrByID(chrID).SetTrainingMartialID(martialID);
        CharacterModel.Instance.ScheduleChr(chrID, (int)DispatchType.Train, buildingID);
    }
}
