// Part of the engine stand-in (no Unity counterpart): scenes and prefabs are not written, so when a
// component is created each of its saved fields that is still null gets what a prefab would have
// wired: a child object named after the field carrying the component (or the GameObject itself),
// a blank asset, an empty array / list (one of blank art for art), a new [Serializable] object,
// "" for a string; the project's layout table (PrefabLayout) gives lists their parts, areas their
// size and prefabs their children.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Placeholders
	{
		private const int MaxDepth = 3;
		private const int MaxPlainDepth = 7;
		private static int s_Depth;
		// The components being filled, outermost first.
		private static readonly List<Component> s_Chain = new List<Component>();

		internal static void Fill(Component c)
		{
			Type t = c.GetType();
			if (c is Transform || s_Depth >= MaxDepth || s_Chain.Exists(o => o.GetType() == t)) return;
			s_Depth++;
			s_Chain.Add(c);
			try
			{
				FillFields(c, c.gameObject, 0);
			}
			finally
			{
				s_Chain.RemoveAt(s_Chain.Count - 1);
				s_Depth--;
			}
		}

		// Fields of the game's scripts only: the engine stand-ins set their own defaults.
		private static void FillFields(object target, GameObject host, int plainDepth)
		{
			foreach (FieldInfo f in Serialization.SerializedFields(target.GetType()))
			{
				if (Serialization.IsEngineField(f) || f.GetValue(target) != null) continue;
				object v = Make(f, f.FieldType, f.Name, host, plainDepth);
				if (v != null) f.SetValue(target, v);
			}
		}

		private static object Make(FieldInfo f, Type ft, string name, GameObject host, int plainDepth)
		{
			if (ft == typeof(string)) return "";
			if (ft.IsArray || Serialization.IsList(ft))
			{
				Type et = ft.IsArray ? ft.GetElementType() : ft.GetGenericArguments()[0];
				int parts;
				int n = PrefabLayout.s_Counts.TryGetValue(f, out parts) ? parts : IsArt(et) ? ArtListLength : 0;
				System.Collections.IList l = ft.IsArray ? Array.CreateInstance(et, n) : (System.Collections.IList)Activator.CreateInstance(ft);
				for (int i = 0; i < n; i++)
				{
					object v = IsArt(et) ? Serialization.Blank(et, name + i) : Make(null, et, name + i, host, plainDepth);
					if (ft.IsArray) l[i] = v;
					else l.Add(v);
				}
				return l;
			}
			if (f != null && PrefabLayout.s_Roots.Contains(f)) return host.transform.root.gameObject;
			if (typeof(Component).IsAssignableFrom(ft))
			{
				// A field of a type being filled further up the chain points back at that component,
				// as a prefab wires a child's reference to its parent.
				Component owner = s_Chain.FindLast(o => o != s_Chain[s_Chain.Count - 1] && ft.IsInstanceOfType(o));
				if (owner != null) return owner;
				if (ft.IsAbstract) return null;
				GameObject child = NewChild(host, name);
				if (ft == typeof(Transform)) return child.transform;
				Component part = child.AddComponent(ft);
				Vector2 size;
				if (f != null && PrefabLayout.s_Sizes.TryGetValue(f, out size)) ((RectTransform)part).sizeDelta = size;
				return part;
			}
			if (ft == typeof(GameObject)) return NewChild(host, name);
			if (typeof(Object).IsAssignableFrom(ft)) return Serialization.Blank(ft, name);
			if (plainDepth < MaxPlainDepth && Serialization.IsPlainSerializable(ft))
			{
				object o = Serialization.New(ft);
				FillFields(o, host, plainDepth + 1);
				return o;
			}
			return null;
		}

		// A list of art (sprites, textures, sounds, materials ...) a prefab would have held: its
		// entries are looked up by index, so it gets this many blank pieces of art.
		private const int ArtListLength = 16;

		private static bool IsArt(Type t)
		{
			return typeof(Object).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject) && !t.IsAbstract;
		}

		internal static GameObject NewChild(GameObject host, string name)
		{
			GameObject go = new GameObject(name);
			go.m_IsPlaceholder = true;
			go.transform.SetParent(host.transform, false);
			return go;
		}

		// A placeholder root standing for a prefab / asset (Resources.Load of what has no file).
		internal static GameObject NewAsset(string name)
		{
			GameObject go = new GameObject(name);
			go.m_IsPlaceholder = true;
			go.m_AssetRoot = true;
			return go;
		}
	}
}
