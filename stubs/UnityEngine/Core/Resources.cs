// Stand-in for UnityEngine.Resources: loads from the folder in env GAME_RESOURCES_PATH (default
// "<current dir>/Resources"); text files come back as TextAsset. What has no file (prefabs, art)
// comes back as a blank placeholder: a placeholder GameObject (with the asked component) or a blank asset.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
		private static readonly HashSet<string> s_TextExtensions = new HashSet<string> { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };

		private static string Root
		{
			get
			{
				string root = Environment.GetEnvironmentVariable("GAME_RESOURCES_PATH");
				return string.IsNullOrEmpty(root) ? Path.Combine(Directory.GetCurrentDirectory(), "Resources") : root;
			}
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null) return null;
			if (systemTypeInstance == null) systemTypeInstance = typeof(Object);
			string key = path + "|" + systemTypeInstance.FullName;
			Object o;
			if (s_Loaded.TryGetValue(key, out o) && !Object.IsNull(o)) return o;
			string name = Path.GetFileName(path);
			string file = FindFile(path);
			o = null;
			if (file != null && systemTypeInstance.IsAssignableFrom(typeof(TextAsset))
				&& (systemTypeInstance == typeof(TextAsset) || s_TextExtensions.Contains(Path.GetExtension(file).ToLowerInvariant())))
			{
				o = new TextAsset(File.ReadAllBytes(file));
				o.name = name;
			}
			else if (file != null && systemTypeInstance == typeof(Object))
				o = Serialization.Blank(typeof(Object).Assembly.GetType("UnityEngine.Texture2D"), name);
			// When no file matches, a placeholder is returned here, unlike Unity, whose
			// Resources.Load returns null for a path with no asset.
			if (o == null) o = Placeholder(systemTypeInstance, path);
			if (o != null) s_Loaded[key] = o;
			return o;
		}

		// The file "<root>/<path>.<any extension>".
		private static string FindFile(string path)
		{
			string full = Path.Combine(Root, path.Replace('\\', '/'));
			string dir = Path.GetDirectoryName(full);
			string name = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir))
				if (Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
					return f;
			return null;
		}

		// A prefab the project's layout holds (PrefabLayout), else a blank one.
		private static Object Placeholder(Type type, string path)
		{
			string name = Path.GetFileName(path);
			GameObject prefab = type == typeof(Object) || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)
				? PrefabLayout.LoadPrefab(path) : null;
			if (type == typeof(Object) || type == typeof(GameObject))
				return prefab ?? Placeholders.NewAsset(name);
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (type.IsAbstract) return null;
				GameObject go = prefab ?? Placeholders.NewAsset(name);
				return go.GetComponent(type) ?? go.AddComponent(type);
			}
			return Serialization.Blank(type, name);
		}
	}
}
