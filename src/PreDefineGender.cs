/// <summary>
/// The gender IDs (GenderTypeInfo.ID) that the code names.
/// </summary>
public static class PreDefineGender
{
    public const int neutral = (int)GenderType.NonHuman;
}
