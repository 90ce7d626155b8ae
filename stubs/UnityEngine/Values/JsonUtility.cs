// Stand-in for UnityEngine.JsonUtility: JSON to and from the serialized fields of plain objects,
// by Unity's rules (public or [SerializeField] instance fields, not [NonSerialized], of primitive,
// string, enum, [Serializable] class/struct types and arrays / List<T> of those; no dictionaries,
// no properties). Reading uses System.Text.Json's JsonDocument: unknown members are ignored,
// members absent from the JSON keep their value, and numbers are read leniently (1.0 or "1" into an int).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		// Unity stops following nested serializable classes at this depth (guards cycles).
		const int MaxDepth = 10;

		static readonly Dictionary<Type, FieldInfo[]> sFieldCache = new Dictionary<Type, FieldInfo[]>();

		public static T FromJson<T>(string json)
		{
			return (T)FromJson(json, typeof(T));
		}

		public static object FromJson(string json, Type type)
		{
			if (type == null) throw new ArgumentNullException("type");
			if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
			JsonDocument doc;
			try
			{
				doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message, e);
			}
			using (doc)
			{
				if (doc.RootElement.ValueKind != JsonValueKind.Object)
					throw new ArgumentException("JSON must represent an object type.");
				// Unity refuses MonoBehaviour and ScriptableObject types here with an
				// ArgumentException; this stub creates an instance of any type.
				object obj = CreateInstance(type);
				return ReadObject(doc.RootElement, type, obj, 0);
			}
		}

		public static string ToJson(object obj)
		{
			return ToJson(obj, false);
		}

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return string.Empty;
			JsonWriterOptions options = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
			byte[] compact;
			using (MemoryStream ms = new MemoryStream())
			{
				using (Utf8JsonWriter writer = new Utf8JsonWriter(ms, options))
				{
					WriteObject(writer, obj, obj.GetType(), 0);
				}
				compact = ms.ToArray();
			}
			if (!prettyPrint) return Encoding.UTF8.GetString(compact);
			// Re-written indented (4 spaces, as Unity does); the number texts (1.0) are kept as written.
			using (JsonDocument doc = JsonDocument.Parse(compact))
			using (MemoryStream ms = new MemoryStream())
			{
				options.Indented = true;
				options.IndentSize = 4;
				using (Utf8JsonWriter writer = new Utf8JsonWriter(ms, options))
				{
					doc.RootElement.WriteTo(writer);
				}
				return Encoding.UTF8.GetString(ms.ToArray());
			}
		}

		// ---- which fields are serialized ----

		static FieldInfo[] GetSerializedFields(Type type)
		{
			lock (sFieldCache)
			{
				FieldInfo[] cached;
				if (sFieldCache.TryGetValue(type, out cached)) return cached;
				List<FieldInfo> list = new List<FieldInfo>();
				HashSet<string> names = new HashSet<string>();
				// Base class fields first, as Unity writes them.
				List<Type> chain = new List<Type>();
				for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
				foreach (Type t in chain)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
						if (f.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false)) continue;
						if (!f.IsPublic && !HasAttribute(f, "SerializeField")) continue;
						if (!IsSerializableType(f.FieldType)) continue;
						if (!names.Add(f.Name)) continue;
						list.Add(f);
					}
				}
				cached = list.ToArray();
				sFieldCache[type] = cached;
				return cached;
			}
		}

		static bool HasAttribute(MemberInfo m, string name)
		{
			foreach (CustomAttributeData a in m.CustomAttributes)
				if (a.AttributeType.Name == name || a.AttributeType.Name == name + "Attribute") return true;
			return false;
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t == typeof(string) || t.IsEnum) return t != typeof(IntPtr) && t != typeof(UIntPtr);
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableElement(t.GetGenericArguments()[0]);
			return IsSerializableObject(t);
		}

		static bool IsSerializableElement(Type t)
		{
			// Unity does not serialize nested collections.
			if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))) return false;
			return IsSerializableType(t);
		}

		static bool IsSerializableObject(Type t)
		{
			if (t.IsInterface || t.IsAbstract || t.IsGenericType || t.IsPointer) return false;
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System."))) return false;
			// Unity's JsonUtility writes a field that refers to a UnityEngine.Object as an
			// instanceID entry; here such fields are left out entirely.
			if (IsEngineObject(t)) return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		static bool IsEngineObject(Type t)
		{
			for (Type b = t; b != null; b = b.BaseType)
				if (b.FullName == "UnityEngine.Object") return true;
			return false;
		}

		static object CreateInstance(Type type)
		{
			if (type.IsValueType) return Activator.CreateInstance(type);
			if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(type, true);
			return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
		}

		// ---- reading ----

		static object ReadObject(JsonElement e, Type type, object target, int depth)
		{
			FieldInfo[] fields = GetSerializedFields(type);
			foreach (JsonProperty p in e.EnumerateObject())
			{
				FieldInfo f = null;
				for (int i = 0; i < fields.Length; i++)
					if (fields[i].Name == p.Name) { f = fields[i]; break; }
				if (f == null) continue;
				object value;
				if (TryReadValue(p.Value, f.FieldType, depth + 1, out value))
					f.SetValue(target, value);
			}
			return target;
		}

		// false when the JSON value does not fit the field: the field keeps its value.
		static bool TryReadValue(JsonElement e, Type t, int depth, out object value)
		{
			value = null;
			JsonValueKind kind = e.ValueKind;
			if (t == typeof(string))
			{
				switch (kind)
				{
					case JsonValueKind.String: value = e.GetString(); return true;
					case JsonValueKind.Null: value = null; return true;
					default: value = e.GetRawText(); return true;
				}
			}
			if (t.IsEnum)
			{
				if (kind == JsonValueKind.String)
				{
					string s = e.GetString();
					long n;
					if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out n)) { value = Enum.ToObject(t, n); return true; }
					try { value = Enum.Parse(t, s, true); return true; } catch (ArgumentException) { return false; }
				}
				double d;
				if (!TryGetNumber(e, out d)) return false;
				value = Enum.ToObject(t, (long)d);
				return true;
			}
			if (t == typeof(bool))
			{
				if (kind == JsonValueKind.True) { value = true; return true; }
				if (kind == JsonValueKind.False) { value = false; return true; }
				if (kind == JsonValueKind.String)
				{
					string s = e.GetString().Trim();
					bool b;
					if (bool.TryParse(s, out b)) { value = b; return true; }
				}
				double d;
				if (!TryGetNumber(e, out d)) return false;
				value = d != 0;
				return true;
			}
			if (t == typeof(char))
			{
				if (kind == JsonValueKind.String) { string s = e.GetString(); value = s.Length > 0 ? s[0] : '\0'; return true; }
				double d;
				if (!TryGetNumber(e, out d)) return false;
				value = (char)(int)d;
				return true;
			}
			if (t.IsPrimitive || t == typeof(decimal))
			{
				if (t == typeof(long) || t == typeof(ulong))
				{
					long l;
					if (kind == JsonValueKind.Number && e.TryGetInt64(out l)) { value = Convert.ChangeType(t == typeof(ulong) ? (object)(ulong)l : l, t, CultureInfo.InvariantCulture); return true; }
				}
				double d;
				if (!TryGetNumber(e, out d)) return false;
				value = ConvertNumber(d, t);
				return true;
			}
			if (kind == JsonValueKind.Null)
			{
				if (t.IsValueType) return false;
				value = null;
				return true;
			}
			if (t.IsArray)
			{
				if (kind != JsonValueKind.Array) return false;
				Type et = t.GetElementType();
				List<object> items = ReadItems(e, et, depth);
				Array arr = Array.CreateInstance(et, items.Count);
				for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
				value = arr;
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				if (kind != JsonValueKind.Array) return false;
				Type et = t.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object item in ReadItems(e, et, depth)) list.Add(item);
				value = list;
				return true;
			}
			if (kind == JsonValueKind.Object)
			{
				if (depth > MaxDepth) return false;
				object obj = CreateInstance(t);
				value = ReadObject(e, t, obj, depth);
				return true;
			}
			// A plain number or string given for a struct/class that converts from it
			// (such as the anti-cheat Obscured* values): use that conversion.
			return TryImplicit(e, t, out value);
		}

		static List<object> ReadItems(JsonElement e, Type et, int depth)
		{
			List<object> items = new List<object>();
			foreach (JsonElement item in e.EnumerateArray())
			{
				object v;
				if (!TryReadValue(item, et, depth + 1, out v))
					v = et.IsValueType ? Activator.CreateInstance(et) : (et == typeof(string) ? null : (item.ValueKind == JsonValueKind.Null ? null : CreateInstance(et)));
				items.Add(v);
			}
			return items;
		}

		static bool TryGetNumber(JsonElement e, out double d)
		{
			d = 0;
			switch (e.ValueKind)
			{
				case JsonValueKind.Number:
					return e.TryGetDouble(out d);
				case JsonValueKind.String:
					string s = e.GetString().Trim();
					if (s.Length == 0) return false;
					return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
				case JsonValueKind.True:
					d = 1; return true;
				case JsonValueKind.False:
					d = 0; return true;
			}
			return false;
		}

		static object ConvertNumber(double d, Type t)
		{
			if (t == typeof(float)) return (float)d;
			if (t == typeof(double)) return d;
			if (t == typeof(decimal)) return (decimal)d;
			// Integers: a fractional value is cut toward zero, an out-of-range one saturates.
			d = Math.Truncate(d);
			if (t == typeof(int)) return (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, d));
			if (t == typeof(long)) return (long)Math.Max(long.MinValue, Math.Min(long.MaxValue, d));
			if (t == typeof(short)) return (short)Math.Max(short.MinValue, Math.Min(short.MaxValue, d));
			if (t == typeof(byte)) return (byte)Math.Max(byte.MinValue, Math.Min(byte.MaxValue, d));
			if (t == typeof(sbyte)) return (sbyte)Math.Max(sbyte.MinValue, Math.Min(sbyte.MaxValue, d));
			if (t == typeof(uint)) return (uint)Math.Max(uint.MinValue, Math.Min(uint.MaxValue, d));
			if (t == typeof(ulong)) return (ulong)Math.Max(0, Math.Min(ulong.MaxValue, d));
			if (t == typeof(ushort)) return (ushort)Math.Max(ushort.MinValue, Math.Min(ushort.MaxValue, d));
			return Convert.ChangeType(d, t, CultureInfo.InvariantCulture);
		}

		static bool TryImplicit(JsonElement e, Type t, out object value)
		{
			value = null;
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Public | BindingFlags.Static))
			{
				if (m.Name != "op_Implicit" || m.ReturnType != t) continue;
				Type from = m.GetParameters()[0].ParameterType;
				object arg;
				if (from == typeof(string))
				{
					if (e.ValueKind != JsonValueKind.String) continue;
					arg = e.GetString();
				}
				else if (from.IsPrimitive)
				{
					if (!TryReadValue(e, from, 0, out arg)) continue;
					if (from != typeof(bool) && e.ValueKind != JsonValueKind.Number && e.ValueKind != JsonValueKind.String) continue;
					if (from == typeof(bool) && e.ValueKind != JsonValueKind.True && e.ValueKind != JsonValueKind.False) continue;
				}
				else continue;
				value = m.Invoke(null, new object[] { arg });
				return true;
			}
			return false;
		}

		// ---- writing ----

		static void WriteObject(Utf8JsonWriter w, object obj, Type type, int depth)
		{
			w.WriteStartObject();
			foreach (FieldInfo f in GetSerializedFields(type))
			{
				w.WritePropertyName(f.Name);
				WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
			}
			w.WriteEndObject();
		}

		static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
		{
			if (t == typeof(string)) { w.WriteStringValue((string)v ?? string.Empty); return; }
			if (t.IsEnum) { w.WriteRawValue(Convert.ToInt64(v, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture), true); return; }
			if (t == typeof(bool)) { w.WriteBooleanValue((bool)v); return; }
			if (t == typeof(char)) { w.WriteRawValue(((int)(char)v).ToString(CultureInfo.InvariantCulture), true); return; }
			if (t == typeof(float)) { w.WriteRawValue(FormatReal(((float)v).ToString("R", CultureInfo.InvariantCulture)), true); return; }
			if (t == typeof(double)) { w.WriteRawValue(FormatReal(((double)v).ToString("R", CultureInfo.InvariantCulture)), true); return; }
			if (t.IsPrimitive || t == typeof(decimal)) { w.WriteRawValue(Convert.ToString(v, CultureInfo.InvariantCulture), true); return; }
			if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
			{
				Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				w.WriteStartArray();
				if (v != null)
					foreach (object item in (IEnumerable)v) WriteValue(w, item, et, depth + 1);
				w.WriteEndArray();
				return;
			}
			// Unity writes a null nested object as a default one, and stops at the depth limit.
			if (depth > MaxDepth) { w.WriteStartObject(); w.WriteEndObject(); return; }
			if (v == null) v = CreateInstance(t);
			WriteObject(w, v, t, depth);
		}

		// Reals always carry a decimal point (1.0, not 1), as Unity writes them.
		static string FormatReal(string s)
		{
			if (s == "NaN" || s.Contains("Infinity")) return "0.0";
			if (s.IndexOf('.') < 0 && s.IndexOf('E') < 0 && s.IndexOf('e') < 0) return s + ".0";
			return s;
		}
	}
}
