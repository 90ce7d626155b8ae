// Part of the engine stand-in (no Unity counterpart): scenes and prefabs are not written, so when a
// component is created each of its saved fields that is still null gets what a prefab would have
// wired: a child object named after the field carrying the component (or the GameObject itself),
// a blank asset, an empty array / list (one of blank art for art), a new [Serializable] object,
// "" for a string.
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
				object v = Make(f.FieldType, f.Name, host, plainDepth);
				if (v != null) f.SetValue(target, v);
			}
		}

		private static object Make(Type ft, string name, GameObject host, int plainDepth)
		{
			if (ft == typeof(string)) return "";
			if (ft.IsArray)
			{
				Type et = ft.GetElementType();
				Array a = Array.CreateInstance(et, IsArt(et) ? ArtListLength : 0);
				for (int i = 0; i < a.Length; i++) a.SetValue(Serialization.Blank(et, name + i), i);
				return a;
			}
			if (Serialization.IsList(ft))
			{
				System.Collections.IList l = (System.Collections.IList)Activator.CreateInstance(ft);
				Type et = ft.GetGenericArguments()[0];
				for (int i = 0; IsArt(et) && i < ArtListLength; i++) l.Add(Serialization.Blank(et, name + i));
				return l;
			}
			if (typeof(Component).IsAssignableFrom(ft))
			{
				// A field of a type being filled further up the chain points back at that component,
				// as a prefab wires a child's reference to its parent.
				Component owner = s_Chain.FindLast(o => o != s_Chain[s_Chain.Count - 1] && ft.IsInstanceOfType(o));
				if (owner != null) return owner;
				if (ft.IsAbstract) return null;
				GameObject child = NewChild(host, name);
				if (ft == typeof(Transform)) return child.transform;
				return child.AddComponent(ft);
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
