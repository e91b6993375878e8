using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 先決條件資訊。
/// </summary>
public class MartialPrerequisite
{
	/// <summary>
	/// 條件類型。
	/// </summary>
	public PrerequisiteType Type;
	/// <summary>
	/// 條件參數。
	/// </summary>
	public Dictionary<string, int> DataMap;
}

/// <summary>
/// 武學技能資料。
/// </summary>
public class MartialSkillData
{
	/// <summary>
	/// 武功編號。
	/// </summary>
	public string ID;
	/// <summary>
	/// 經驗值。
	/// </summary>
	public int Exp;
	/// <summary>
	/// 等級。
	/// </summary>
	public int Level;
	/// <summary>
	/// 階級。
	/// </summary>
	public int Rank;
	/// <summary>
	/// 陷穴。
	/// </summary>
	public int Chokepoint;

	/// <summary>
	/// 取得升級所需經驗。
	/// </summary>
	/// <returns></returns>
	public int GetRequireExp()
	{
		// Level 0 needs 10001 exp and level 99 needs 20000; the square grows slowly next to the
		// 10000 floor.
		return (int)(UnityEngine.Mathf.Pow(Level + 1, 2) + 10000);
	}

	public void GetSpecialMoves(int martialType, List<int> result)
	{
		var martialInfo = MartialSkillModel.Instance.GetSkillInfoByID(this.ID);

		var specialMovesID = martialInfo.GetSpecialMovesInfo(martialType);
		if (specialMovesID != null)
		{
			for (int i = 0; i < specialMovesID.Count; i++)
			{
				int moveID = specialMovesID[i];
				var movesInfo = martialInfo.GetMovesInfo(moveID);
				// Special moves above the skill's current level are left out; results are
				// appended, so the caller owns clearing the list.
				if (movesInfo.Level <= this.Level)
				{
					result.Add(moveID);
				}
			}
		}
	}

	/// <summary>
	/// 取得亂數普通招式資訊。
	/// </summary>
	/// <param name="skillType">武功類型。</param>
	/// <returns>招式資訊。</returns>
	public MartialMovesInfo GetRandomNormalMove(int skillType)
	{
		var martialInfo = MartialSkillModel.Instance.GetSkillInfoByID(this.ID);

		using (ListPool<int>.Block(out var list))
		{
			int? lowestID = null;
			foreach (var id in martialInfo.NormalMovesListMap[skillType])
			{
				if (martialInfo.GetMovesInfo(id).Level <= this.Level)
				{
					list.Add(id);
				}
				if (lowestID == null || martialInfo.GetMovesInfo(id).Level < martialInfo.GetMovesInfo(lowestID.Value).Level)
				{
					lowestID = id;
				}
			}
			// If no normal move is at or below the current level, the lowest-level normal move is
			// used instead.
			if (list.Count == 0 && lowestID != null)
			{
				return martialInfo.GetMovesInfo(lowestID.Value);
			}
			return martialInfo.GetMovesInfo(list[UnityEngine.Random.Range(0, list.Count)]);
		}
	}

	/// <summary>
	/// 取得亂數普通招式資訊。
	/// </summary>
	/// <param name="skillType">武功類型。</param>
	/// <returns>招式資訊。</returns>
	public int GetRandomNormalMoveID(int skillType)
	{
		var martialInfo = MartialSkillModel.Instance.GetSkillInfoByID(this.ID);

		using (ListPool<int>.Block(out var list))
		{
			foreach (var id in martialInfo.NormalMovesListMap[skillType])
			{
				// Stops at the first move above the current level rather than skipping it, so this
				// relies on the list being sorted by level ascending.
				if (martialInfo.GetMovesInfo(id).Level > this.Level)
					break;

				list.Add(id);
			}
			return list.GetRandomValue();
		}
	}
}
