/*
 * Lighting settings for a battle scene: an hour of the day plus Unity colors, positions,
 * directions and strength values for a shadow, an environment light and a sky light.
 */
using UnityEngine;

public class BattleEnvironment
{
	public int DayHour;
	public Color   EnvShadowColor;
	public Vector3 EnvShadowScalar;
	public Vector3 EnvShadowDir;
	public float   EnvShadowAtten;
	public Color   EnvLightColor;
	public Vector3 EnvLightPos;
	public float   EnvLightRange;
	public float   EnvLightIntensity;
	public float   EnvLightMin;
	public Color   SkyLightColor;
	public Vector3 SkyLightPos;
	public float   SkyLightRange;
	public float   SkyLightIntensity;
	public float   SkyLightMin;
}
