/*
 * Training room state: each room maps character keys to pill and timing data, and the user data
 * maps ids to rooms.
 */
using System.Collections.Generic;

public class TrainingData
{
    public int TrainingPillID;
    public int TrainingPillEndTime;
    public double PassedTime;
}

public class TrainingRoomData
{
    public int ID;
    public Dictionary<int, TrainingData> TrainingChrMap;

    /// <summary>
    /// Unschedules every key through CharacterModel before clearing the map.
    /// </summary>
    public void StopWork()
    {
        foreach (var trainingChr in TrainingChrMap)
        {
            CharacterModel.Instance.UnScheduleChr(trainingChr.Key);
        }
        TrainingChrMap.Clear();
    }
}

public class TrainingRoomUserData
{
    public Dictionary<int, TrainingRoomData> TrainingRoomDataMap;
    public Dictionary<string, bool> CollectedSummaryMap;
}
