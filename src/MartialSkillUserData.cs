/*
 * Keeps per-user martial skill state in one public string-keyed map of flags.
 */
using System.Collections.Generic;

public class MartialSkillUserData {
	public Dictionary<string, bool> CollectedSkillMap;
}
