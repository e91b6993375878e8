using System.Collections.Generic;

/// <summary>
/// One avatar animation of a martial skill: the clip, its timing properties (ms) and the effects it
/// spawns.
/// </summary>
public class AvatarAnimInfo
{
	public int ID;
	public string Name;
	public string ClipName;
	public Dictionary<string, int> Properties;
	public List<BattleEffectConfig> EffectList;

	public int GetProperty(AvatarAnimProperty prop)
	{
		int value = 0;
		Properties?.TryGetValue(prop.ToString(), out value);
		return value;
	}

	public void SetProperty(string key, int value)
	{
		Properties ??= new Dictionary<string, int>();
		Properties[key] = value;
	}

	public void AddEffect(string name, string parent, int delay)
	{
		EffectList ??= new List<BattleEffectConfig>();
		EffectList.Add(new BattleEffectConfig { Type = (int)BattleEffectType.Anim, Name = name, Parent = parent, Delay = delay });
	}

	public void RemoveEffect(int index)
	{
		EffectList.RemoveAt(index);
	}
}
