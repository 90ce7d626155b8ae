using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Each test starts from an empty world: no object an earlier test left (kept across scene loads
/// or not), no player settings, no game-wide data (the view models cache what they read of the
/// card and equipment tables, which differ between tests). The scenes and prefab layouts are the
/// host's (Scenes).
/// </summary>
static class TestWorld
{
	const string EMPTY = "TestWorld.Empty";

	public static void Reset()
	{
		Scenes.Register();
		SceneManager.Register(EMPTY, () => { });
		SceneManager.LoadScene(EMPTY);
		foreach (Transform t in Object.FindObjectsOfType<Transform>())
		{
			if (t != null && t.parent == null)
				Object.Destroy(t.gameObject);
		}
		EngineLoop.Step();
		typeof(GlobalData).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		RuntimeData.Reset();
		Clear(typeof(UIHeroData), "cachedHeroFilterDict");
		Clear(typeof(UIEquipmentData), "cachedEquipFavDict");
		PlayerPrefs.DeleteAll();
		StringDefine.Clear();
	}

	static void Clear(System.Type type, string field)
	{
		((System.Collections.IDictionary)type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
	}
}
