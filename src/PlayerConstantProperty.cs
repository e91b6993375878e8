/// <summary>
/// 不要改变序号是因为编辑器的保存读取保存了这些值而不是名称
/// </summary>
public enum PlayerConstantProperty {
    /// <summary>
    /// Stored by number as the note above says; add new thresholds with new values.
    /// </summary>
    StaminaLackThreshold = 0, // 体力匮乏阈值
    StaminaUseUpThreshold = 1, // 体力精疲力竭阈值
    HungerLackThreshold = 2, // 饥饿匮乏阈值
    HungerUseUpThreshold = 3, // 饥渴阈值
    MoodLowThreshold = 4, // 心情低阈值
    MoodBadThreshold = 5, //心情差阈值
}
