/// <summary>
/// Index into TimeGameData.WeatherInfos; TimeModel records the rainy tip for index 1.
/// </summary>
public enum WeatherType
{
    Sunny = 0,
    Raining = 1,
}
