/// <summary>
/// Five character natures with display descriptions; Count comes last and implicitly equals 5, the
/// number of natures.
/// </summary>
public enum ChrNature
{
    [System.ComponentModel.Description("光明磊落")]
    Frank,

    [System.ComponentModel.Description("阴险狡诈")]
    Sinister,

    [System.ComponentModel.Description("狡黠多变")]
    Cunning,

    [System.ComponentModel.Description("心狠手辣")]
    Cruel,

    [System.ComponentModel.Description("忠厚正直")]
    Honest,

    Count
}
