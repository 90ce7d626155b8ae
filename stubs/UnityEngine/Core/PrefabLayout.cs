// Part of the engine stand-in (no Unity counterpart): what the project's scenes and prefabs hold
// beyond the blank placeholders (one blank object per saved reference, empty lists of objects,
// 100x100 areas). The project registers its layout table here (host/); the placeholders apply it
// when they fill a component's saved fields, and Resources.Load when it makes a prefab.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class PrefabLayout
	{
		private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static readonly Dictionary<FieldInfo, int> s_Counts = new Dictionary<FieldInfo, int>();
		internal static readonly Dictionary<FieldInfo, Vector2> s_Sizes = new Dictionary<FieldInfo, Vector2>();
		internal static readonly HashSet<FieldInfo> s_Roots = new HashSet<FieldInfo>();
		private static readonly Dictionary<object, List<KeyValuePair<string, Type[]>>> s_Children = new Dictionary<object, List<KeyValuePair<string, Type[]>>>();
		private static readonly Dictionary<string, Type[]> s_Prefabs = new Dictionary<string, Type[]>();

		private static FieldInfo Field(Type owner, string field)
		{
			for (Type t = owner; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, AnyInstance | BindingFlags.DeclaredOnly);
				if (f != null) return f;
			}
			throw new ArgumentException(owner.Name + " has no field " + field);
		}

		/// <summary>A saved list or array of parts holds count of them (children named field + index).</summary>
		public static void Parts(Type owner, string field, int count)
		{
			s_Counts[Field(owner, field)] = count;
		}

		/// <summary>A saved area (RectTransform) has this size.</summary>
		public static void Size(Type owner, string field, float width, float height)
		{
			s_Sizes[Field(owner, field)] = new Vector2(width, height);
		}

		/// <summary>A saved reference to the root object of the owner's tree.</summary>
		public static void Root(Type owner, string field)
		{
			s_Roots.Add(Field(owner, field));
		}

		/// <summary>Every owner (a component type, or the Resources path of a prefab) holds a child of this name carrying these components.</summary>
		public static void Child(object owner, string child, params Type[] components)
		{
			List<KeyValuePair<string, Type[]>> list;
			if (!s_Children.TryGetValue(owner, out list))
				s_Children[owner] = list = new List<KeyValuePair<string, Type[]>>();
			list.RemoveAll(c => c.Key == child);
			list.Add(new KeyValuePair<string, Type[]>(child, components));
		}

		/// <summary>
		/// The prefab at this Resources path (or, given a bare name, of that name in any folder or
		/// asset bundle) carries these components and no more.
		/// </summary>
		public static void Prefab(string path, params Type[] components)
		{
			s_Prefabs[path] = components;
		}

		internal static void AddChildren(object owner, GameObject host)
		{
			List<KeyValuePair<string, Type[]>> list;
			if (!s_Children.TryGetValue(owner, out list)) return;
			foreach (KeyValuePair<string, Type[]> child in list)
			{
				GameObject go = Placeholders.NewChild(host, child.Key);
				foreach (Type t in child.Value)
					go.AddComponent(t);
			}
		}

		// The prefab at a Resources path, built as the layout says; null when the layout has none.
		internal static GameObject LoadPrefab(string path)
		{
			Type[] components;
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (!s_Prefabs.TryGetValue(path, out components) && s_Prefabs.TryGetValue(name, out components))
				path = name;
			if (components == null && !s_Children.ContainsKey(path)) return null;
			GameObject go = Placeholders.NewAsset(name);
			go.m_IsPlaceholder = components == null;
			foreach (Type t in components ?? Type.EmptyTypes)
				go.AddComponent(t);
			AddChildren(path, go);
			return go;
		}
	}
}
