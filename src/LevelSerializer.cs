using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Saves the battle in progress (TempSceneControllerData) and the stage it is played in
/// (GameDataData) as JSON files under persistentDataPath (named by md5), so that an interrupted
/// battle can be resumed.
/// </summary>
public static class LevelSerializer
{
	static string BattlePath { get { return Path.Combine(Application.persistentDataPath, DB.GetInstance().getMd5Sum("battle.json")); } }
	static string StagePath { get { return Path.Combine(Application.persistentDataPath, DB.GetInstance().getMd5Sum("stageData.json")); } }

	/// <summary>Battles of these worlds can be saved; hunting (online), mini-game and tutorial ones cannot.</summary>
	public static bool IsCanSave(World.WorldType type)
	{
		return type != World.WorldType.HUNTING && type != World.WorldType.MINI_GAME && type != World.WorldType.TUTORIAL;
	}

	static void Write(string path, object data)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, JsonUtility.ToJson(data));
	}

	static T Read<T>(string path) where T : class
	{
		if (!File.Exists(path))
			return null;
		try
		{
			return JsonUtility.FromJson<T>(File.ReadAllText(path));
		}
		catch (Exception e)
		{
			Debug.LogWarning("Saved data could not be read: " + e.Message);
			return null;
		}
	}

	public static void SaveBattleData(TempSceneControllerData data)
	{
		if (data != null)
			Write(BattlePath, data);
	}

	public static TempSceneControllerData LoadBattleData()
	{
		return Read<TempSceneControllerData>(BattlePath);
	}

	public static bool HasBattleData()
	{
		return File.Exists(BattlePath);
	}

	public static void RemoveBattleData()
	{
		if (File.Exists(BattlePath))
			File.Delete(BattlePath);
	}

	public static void SaveStageData(GameDataData data)
	{
		if (data != null)
			Write(StagePath, data);
	}

	public static GameDataData LoadStageData()
	{
		return Read<GameDataData>(StagePath);
	}

	public static void RemoveStageData()
	{
		if (File.Exists(StagePath))
			File.Delete(StagePath);
	}
}
