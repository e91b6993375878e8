/*
 * Contracts for services and callbacks implemented elsewhere: battle-end notification, building
 * dispatch, character stats, encryption, logging, JSON serialization and conversion, ID renaming,
 * table games and tree-view data. They declare signatures only and hold no shared state.
 */
using System;

/// <summary>
/// Implemented by objects that need to react when a battle finishes; result reports the outcome.
/// </summary>
public interface IBattleEnd
{
	void OnBattleEnd(BattleResult result);
}

/// <summary>
/// Every member identifies buildings and characters by int IDs.
/// </summary>
public interface IBuildingModel
{
	void AddBuilding(int buildingID);
	void OnBuildingDestroyed(int buildingID);
	void UnScheduleChr(int buidlingID, int chrID);
	int GetChrCount(int buildingID);
	string GetDispatchName(int buildingID, int chrID);
	void OnDiscipleQuitSchool(int buildingID, int chrID);
	bool IsWorking(int buildingID);
}

/// <summary>
/// Changes are split across raw value, factor, constant, maximum and effective maximum, each with
/// its own change, set or clear method.
/// </summary>
public interface ICharacterStat
{
	int CurrentValue { get; }
	int MaxValue { get; }
	int EffectiveMaxValue { get; }
	float CurrentValueNormalized { get; }
	string ValueString { get; }
	string ValueZstring { get; }
	void SetCurrentRawValue(int value);
	void ChangeFactor(int change);
	void ChangeConstant(int change);
	void ChangeCurrentRawValue(int change);
	void ChangeMaxValueRaw(int change);
	void ChangeEffectiveMaxFactor(int change);
	void ClearFactorAndConstant();
	void ClearRawValue();
	void SetBaseValue(int baseValue);
	void SetPropertyType(CharacterPropertyType propertyType);
}

public interface ICryptoService
{
	byte[] Encrypt(byte[] ToEncrypt, byte[] Key);
	byte[] Decrypt(byte[] ToDecrypt, byte[] Key);
	/// <summary>
	/// Unlike Decrypt, DecryptAsync returns nothing and hands the decrypted bytes to callback
	/// instead.
	/// </summary>
	void DecryptAsync(byte[] ToDecrypt, byte[] Key, Action<byte[]> callback);
}

public interface IEntity
{
	string GetName();
	string GetFullName();
	string GetDesc();
	void Release();
	void Reset();
}

public interface IFormularIDCheck
{
	/// <summary>
	/// Takes the old and new formula IDs and reports its outcome as a bool.
	/// </summary>
	bool UpdateFormualrID(string oldID, string newID);
}

public interface IJsonConvert<T>
{
	/// <summary>
	/// Turns a LitJson wrapper value into an instance of T.
	/// </summary>
	T Convert(LitJson.IJsonWrapper input);
}

public interface ILogService
{
	void LogInfo(string message);
	void LogWarning(string message);
	void LogError(string message);
}

public interface IModifierIDCheck
{
	/// <summary>
	/// Mirrors IFormularIDCheck, but for modifier IDs.
	/// </summary>
	bool UpdateModifierID(string oldID, string newID);
}

public interface ISerializeService
{
	string Serialize(object obj);
	T Deserialize<T>(string json);
}

public interface ITableGame
{
	void ResetGame();
	void StartGame();
	void ClearGame();
	void EndGame();
}

public interface ITreeViewData
{
	TreeViewData Convert();
	string GetID();
	string GetText();
	bool CanAddData(TreeViewData treeViewData);
}
