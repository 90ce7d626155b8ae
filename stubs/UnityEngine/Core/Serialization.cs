// Part of the engine stand-in (no Unity counterpart): which fields Unity would save for an object
// (used by Instantiate's copy and by the placeholders), and the blank instances of asset types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Serialization
	{
		private static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();

		internal static bool IsEngineField(FieldInfo f)
		{
			return f.DeclaringType.Assembly == typeof(Object).Assembly;
		}

		private static bool IsCoreType(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
				|| t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(GameObject);
		}

		// The saved fields: of game scripts, the public or [SerializeField] ones of a type Unity saves
		// (not static, readonly or [NonSerialized]); of the engine stand-in's own types, every field
		// that is not readonly, [NonSerialized] or a delegate (they hold what the engine would save).
		internal static List<FieldInfo> SerializedFields(Type type)
		{
			List<FieldInfo> list;
			if (s_Fields.TryGetValue(type, out list)) return list;
			list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && !IsCoreType(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (IsEngineField(f))
						list.Add(f);
					else if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType, 0))
						list.Add(f);
				}
			}
			s_Fields[type] = list;
			return list;
		}

		internal static bool IsList(Type t)
		{
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		}

		private static bool IsSerializableType(Type t, int depth)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (depth > 0) return IsPlainSerializable(t);
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), 1);
			if (IsList(t)) return IsSerializableType(t.GetGenericArguments()[0], 1);
			return IsPlainSerializable(t);
		}

		// A [Serializable] class of the game or the stand-ins (saved by value inside its owner).
		internal static bool IsPlainSerializable(Type t)
		{
			if (!t.IsClass || t.IsAbstract || typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (!t.IsDefined(typeof(SerializableAttribute), false)) return false;
			if (t.Assembly == typeof(object).Assembly || (t.Namespace != null && t.Namespace.StartsWith("System"))) return false;
			return true;
		}

		internal static object New(Type t)
		{
			try
			{
				return Activator.CreateInstance(t, true);
			}
			catch (MissingMethodException)
			{
				return RuntimeHelpers.GetUninitializedObject(t);
			}
		}

		// A blank asset (Sprite, Texture2D, AudioClip, Material ...) of that type, or null when abstract;
		// built with its shortest constructor, default arguments.
		internal static Object Blank(Type t, string name)
		{
			if (t.IsAbstract || t.IsInterface) return null;
			ConstructorInfo best = null;
			foreach (ConstructorInfo ci in t.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (best == null || ci.GetParameters().Length < best.GetParameters().Length) best = ci;
			if (best == null) return null;
			ParameterInfo[] ps = best.GetParameters();
			object[] args = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
				args[i] = ps[i].HasDefaultValue ? ps[i].DefaultValue : (ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null);
			Object o;
			try
			{
				o = (Object)best.Invoke(args);
			}
			catch (Exception e)
			{
				Debug.LogWarning("No blank " + t.Name + ": " + (e.InnerException ?? e).Message);
				return null;
			}
			o.name = name;
			return o;
		}

		// ---- copy (Instantiate) ----

		internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in SerializedFields(from.GetType()))
				f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
		}

		// Object references are remapped to the copies; arrays, lists and [Serializable] classes are
		// copied by value as Unity's serialization does; anything else is shared.
		private static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			Object o = v as Object;
			if (!ReferenceEquals(o, null))
			{
				Object r;
				return map.TryGetValue(o, out r) ? r : o;
			}
			Type t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (t.IsArray)
			{
				Array a = (Array)v;
				if (a.Rank != 1) return v;
				Array b = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) b.SetValue(CopyValue(a.GetValue(i), map, depth), i);
				return b;
			}
			if (IsList(t))
			{
				IList l = (IList)v;
				IList nl = (IList)Activator.CreateInstance(t);
				foreach (object e in l) nl.Add(CopyValue(e, map, depth));
				return nl;
			}
			if (depth < 10 && IsPlainSerializable(t))
			{
				object n = New(t);
				CopyFields(v, n, map, depth + 1);
				return n;
			}
			return v;
		}
	}
}
