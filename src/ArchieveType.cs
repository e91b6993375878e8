using UnityEngine;

/// <summary>
/// Tells a save-slot operation whether it loads or saves.
/// </summary>
public enum ArchieveType
{
	/// <summary>
	/// 读取存档
	/// </summary>
	Load,
	/// <summary>
	/// 保存存档
	/// </summary>
	Save,
}
