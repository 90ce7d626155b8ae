// Stand-in for UnityEngine.SceneManagement.SceneManager. Scenes are not files here: the host
// registers, for each scene name, a builder that creates what the scene holds (SceneManager.Register,
// stand-in API). Loading destroys every root object not marked DontDestroyOnLoad, then calls the builder.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		private static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
		private static readonly List<KeyValuePair<string, AsyncOperation>> s_Pending = new List<KeyValuePair<string, AsyncOperation>>();

		// Stand-in API: what the scene of that name holds (called on each load of it).
		public static void Register(string sceneName, Action build)
		{
			s_Builders[sceneName] = build;
		}

		// Outside a frame the scene loads at once; during a frame, at the end of it (as in Unity).
		public static void LoadScene(string sceneName)
		{
			if (!CanLoad(sceneName)) return;
			if (EngineLoop.InStep) s_Pending.Add(new KeyValuePair<string, AsyncOperation>(sceneName, null));
			else DoLoad(sceneName);
		}

		// Loads at the end of the frame once allowSceneActivation is true; isDone after that.
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			if (!CanLoad(sceneName)) return null;
			AsyncOperation op = new AsyncOperation();
			s_Pending.Add(new KeyValuePair<string, AsyncOperation>(sceneName, op));
			return op;
		}

		private static bool CanLoad(string sceneName)
		{
			if (sceneName != null && s_Builders.ContainsKey(sceneName)) return true;
			Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered (SceneManager.Register).");
			return false;
		}

		internal static void ProcessPendingLoads()
		{
			while (s_Pending.Count > 0)
			{
				KeyValuePair<string, AsyncOperation> next = s_Pending[0];
				if (next.Value != null && !next.Value.m_AllowSceneActivation) return;
				s_Pending.RemoveAt(0);
				DoLoad(next.Key);
				if (next.Value != null) next.Value.m_IsDone = true;
			}
		}

		private static void DoLoad(string sceneName)
		{
			foreach (GameObject go in Lifecycle.AllGameObjects.ToArray())
				if (!go.m_Destroyed && go.transform.parent == null && !go.m_DontDestroyOnLoad && !go.IsAsset)
					Lifecycle.DestroyNow(go);
			try
			{
				s_Builders[sceneName]();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}
}
