// Part of the engine stand-in's frame loop (no Unity counterpart): keeps the live objects and calls
// the lifecycle methods (Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnGUI, OnDisable, OnDestroy)
// found by reflection on each component's type, private ones included.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Lifecycle
	{
		internal sealed class Methods
		{
			public MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnGUI, OnDisable, OnDestroy;
		}

		internal enum UpdateKind { FixedUpdate, Update, LateUpdate, OnGUI }

		internal static GameObject s_ConstructingOwner;
		internal static readonly List<GameObject> AllGameObjects = new List<GameObject>();
		private static readonly List<Component> s_Components = new List<Component>();
		private static Component[] s_Snapshot;
		private static readonly List<Component> s_StartQueue = new List<Component>();
		private static readonly HashSet<Object> s_Destroying = new HashSet<Object>();
		private static readonly Dictionary<Type, Methods> s_Methods = new Dictionary<Type, Methods>();

		private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static void RegisterGameObject(GameObject go)
		{
			AllGameObjects.Add(go);
		}

		internal static Component CreateComponent(Type type, GameObject owner)
		{
			GameObject prev = s_ConstructingOwner;
			s_ConstructingOwner = owner;
			Component c;
			try
			{
				c = (Component)Activator.CreateInstance(type, true);
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException ?? e;
			}
			finally
			{
				s_ConstructingOwner = prev;
			}
			c.m_GameObject = owner;
			s_Components.Add(c);
			s_Snapshot = null;
			return c;
		}

		internal static Methods GetMethods(Type type)
		{
			Methods m;
			if (s_Methods.TryGetValue(type, out m)) return m;
			m = new Methods();
			m.Awake = Find(type, "Awake");
			m.OnEnable = Find(type, "OnEnable");
			m.Start = Find(type, "Start");
			m.Update = Find(type, "Update");
			m.FixedUpdate = Find(type, "FixedUpdate");
			m.LateUpdate = Find(type, "LateUpdate");
			m.OnGUI = Find(type, "OnGUI");
			m.OnDisable = Find(type, "OnDisable");
			m.OnDestroy = Find(type, "OnDestroy");
			s_Methods[type] = m;
			return m;
		}

		// The most derived parameterless instance method of that name, any access.
		internal static MethodInfo Find(Type type, string name)
		{
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				MethodInfo mi = t.GetMethod(name, AnyInstance, null, Type.EmptyTypes, null);
				if (mi != null) return mi;
			}
			return null;
		}

		// A method of that name taking no argument or one argument that `value` fits (SendMessage, StartCoroutine).
		internal static MethodInfo FindMessageMethod(Type type, string name, object value)
		{
			MethodInfo noArg = null;
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
			{
				foreach (MethodInfo mi in t.GetMethods(AnyInstance))
				{
					if (mi.Name != name) continue;
					ParameterInfo[] ps = mi.GetParameters();
					if (ps.Length == 0)
					{
						if (noArg == null) noArg = mi;
					}
					else if (ps.Length == 1)
					{
						Type pt = ps[0].ParameterType;
						if (value == null ? (!pt.IsValueType || Nullable.GetUnderlyingType(pt) != null) : pt.IsInstanceOfType(value))
							return mi;
					}
				}
				if (noArg != null) return noArg;
			}
			return noArg;
		}

		// Calls a game method as the engine does: an exception is logged and the frame goes on.
		internal static object Call(object target, MethodInfo m, object[] args = null)
		{
			if (m == null) return null;
			try
			{
				return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return null;
			}
		}

		private static bool IsEnabled(Component c)
		{
			Behaviour b = c as Behaviour;
			return b == null || b.m_Enabled;
		}

		// Active in the scene (prefab / asset trees never are).
		private static bool IsAlive(GameObject go)
		{
			return !go.m_Destroyed && go.activeInHierarchy && !go.IsAsset;
		}

		internal static void OnComponentAdded(Component c)
		{
			if (IsAlive(c.gameObject)) Wake(c);
		}

		// Awake (once), then OnEnable when enabled.
		private static void Wake(Component c)
		{
			if (c.m_Destroyed) return;
			if (!c.m_Awoken)
			{
				c.m_Awoken = true;
				s_StartQueue.Add(c);
				Call(c, GetMethods(c.GetType()).Awake);
			}
			if (!c.m_Destroyed && !c.m_EnableCalled && IsEnabled(c) && IsAlive(c.gameObject))
			{
				c.m_EnableCalled = true;
				Call(c, GetMethods(c.GetType()).OnEnable);
			}
		}

		private static void Sleep(Component c)
		{
			if (c.m_EnableCalled)
			{
				c.m_EnableCalled = false;
				Call(c, GetMethods(c.GetType()).OnDisable);
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) CoroutineRunner.StopAll(mb);
		}

		internal static void OnEnabledChanged(Behaviour b)
		{
			if (b.m_Destroyed || !b.m_Awoken || !IsAlive(b.gameObject)) return;
			if (b.m_Enabled && !b.m_EnableCalled)
			{
				b.m_EnableCalled = true;
				Call(b, GetMethods(b.GetType()).OnEnable);
			}
			else if (!b.m_Enabled && b.m_EnableCalled)
			{
				b.m_EnableCalled = false;
				Call(b, GetMethods(b.GetType()).OnDisable);
			}
		}

		internal static List<KeyValuePair<GameObject, bool>> ActiveStates(GameObject root)
		{
			List<KeyValuePair<GameObject, bool>> list = new List<KeyValuePair<GameObject, bool>>();
			CollectStates(root, list);
			return list;
		}

		private static void CollectStates(GameObject go, List<KeyValuePair<GameObject, bool>> list)
		{
			list.Add(new KeyValuePair<GameObject, bool>(go, IsAlive(go)));
			foreach (Transform child in go.transform.m_Children)
				CollectStates(child.gameObject, list);
		}

		// After SetActive / SetParent: wakes or puts to sleep what changed state.
		internal static void OnActiveChanged(List<KeyValuePair<GameObject, bool>> before)
		{
			foreach (KeyValuePair<GameObject, bool> kv in before)
			{
				GameObject go = kv.Key;
				if (go.m_Destroyed) continue;
				bool now = IsAlive(go);
				if (now == kv.Value) continue;
				foreach (Component c in go.m_Components.ToArray())
				{
					if (now && IsAlive(go)) Wake(c);
					else if (!now) Sleep(c);
				}
			}
		}

		internal static void RunStarts()
		{
			bool any = true;
			while (any)
			{
				any = false;
				foreach (Component c in s_StartQueue.ToArray())
				{
					if (c.m_Destroyed || c.m_Started)
					{
						s_StartQueue.Remove(c);
						continue;
					}
					if (!c.m_EnableCalled) continue;
					s_StartQueue.Remove(c);
					c.m_Started = true;
					any = true;
					object result = Call(c, GetMethods(c.GetType()).Start);
					IEnumerator routine = result as IEnumerator;
					MonoBehaviour mb = c as MonoBehaviour;
					if (routine != null && mb != null && !mb.m_Destroyed)
						CoroutineRunner.Start(mb, routine, "Start");
				}
			}
		}

		internal static void RunUpdate(UpdateKind kind)
		{
			if (s_Snapshot == null) s_Snapshot = s_Components.ToArray();
			foreach (Component c in s_Snapshot)
			{
				if (c.m_Destroyed || !c.m_Started || !c.m_EnableCalled) continue;
				Methods m = GetMethods(c.GetType());
				MethodInfo mi = kind == UpdateKind.Update ? m.Update : kind == UpdateKind.FixedUpdate ? m.FixedUpdate : kind == UpdateKind.LateUpdate ? m.LateUpdate : m.OnGUI;
				if (mi != null) Call(c, mi);
			}
		}

		// Destroys at once: OnDisable, then OnDestroy (for what was awake), then out of the tree.
		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj) || !s_Destroying.Add(obj)) return;
			try
			{
				GameObject go = obj as GameObject;
				Component comp = obj as Component;
				if (go != null) DestroyGameObject(go);
				else if (comp != null) DestroyComponent(comp);
				else obj.m_Destroyed = true;
			}
			finally
			{
				s_Destroying.Remove(obj);
			}
		}

		private static void DestroyComponent(Component c)
		{
			if (c is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			// No check is made for components that require this one through RequireComponent.
			// Unity logs an error and keeps a component that another component depends on.
			Sleep(c);
			InvokeRunner.Cancel(c as MonoBehaviour, null);
			if (c.m_Awoken) Call(c, GetMethods(c.GetType()).OnDestroy);
			if (c.gameObject != null) c.gameObject.m_Components.Remove(c);
			c.m_Destroyed = true;
			s_Components.Remove(c);
			s_Snapshot = null;
		}

		private static void DestroyGameObject(GameObject go)
		{
			List<GameObject> all = new List<GameObject>();
			foreach (KeyValuePair<GameObject, bool> kv in ActiveStates(go)) all.Add(kv.Key);
			foreach (GameObject g in all)
				foreach (Component c in g.m_Components.ToArray())
				{
					Sleep(c);
					InvokeRunner.Cancel(c as MonoBehaviour, null);
				}
			foreach (GameObject g in all)
				foreach (Component c in g.m_Components.ToArray())
					if (c.m_Awoken && !c.m_Destroyed) Call(c, GetMethods(c.GetType()).OnDestroy);
			Transform parent = go.transform.m_Parent;
			if (parent != null) parent.m_Children.Remove(go.transform);
			go.transform.m_Parent = null;
			foreach (GameObject g in all)
			{
				foreach (Component c in g.m_Components)
				{
					c.m_Destroyed = true;
					s_Components.Remove(c);
				}
				g.m_Destroyed = true;
				AllGameObjects.Remove(g);
			}
			s_Snapshot = null;
		}
	}
}
