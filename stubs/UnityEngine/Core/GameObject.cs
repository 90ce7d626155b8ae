// Stand-in for UnityEngine.GameObject: a node of the scene tree holding a Transform and components,
// with activation, component look-up, AddComponent (calling Awake/OnEnable) and SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_DontDestroyOnLoad;
		// A blank object standing for what a scene or prefab would have held: GetComponent adds what is asked for.
		internal bool m_IsPlaceholder;
		// Root of a prefab / asset tree (from Resources.Load): not part of the scene, no lifecycle calls.
		internal bool m_AssetRoot;
		private HashSet<Type> m_AutoAdded;
		private int m_Layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			Lifecycle.RegisterGameObject(this);
			AddTransform(typeof(Transform));
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components)
				AddComponent(t);
		}

		internal bool IsAsset
		{
			get { return transform.root.gameObject.m_AssetRoot; }
		}

		public Transform transform
		{
			get { return m_Transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public int layer
		{
			get { return m_Layer; }
			// Any int is stored here. Unity logs an error and keeps the old layer when the value
			// is outside 0 to 31.
			set { m_Layer = value; }
		}

		public bool activeSelf
		{
			get { return m_ActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (!m_ActiveSelf) return false;
				Transform p = m_Transform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			List<KeyValuePair<GameObject, bool>> before = Lifecycle.ActiveStates(this);
			m_ActiveSelf = value;
			Lifecycle.OnActiveChanged(before);
		}

		// ---- components ----

		private Transform AddTransform(Type type)
		{
			Transform old = m_Transform;
			Transform t = (Transform)Lifecycle.CreateComponent(type, this);
			if (old != null)
			{
				t.TakeOver(old);
				m_Components.Remove(old);
				old.m_Destroyed = true;
			}
			m_Transform = t;
			m_Components.Insert(0, t);
			return t;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent: " + componentType + " is not a concrete component type.");
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType.IsInstanceOfType(m_Transform)) return m_Transform;
				return AddTransform(componentType);
			}
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type rt in new Type[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (rt != null && GetComponentNoAdd(rt) == null && !rt.IsAbstract)
						AddComponent(rt);
			Component c = Lifecycle.CreateComponent(componentType, this);
			m_Components.Add(c);
			Placeholders.Fill(c);
			PrefabLayout.AddChildren(componentType, this);
			Lifecycle.OnComponentAdded(c);
			return c;
		}

		internal Component GetComponentNoAdd(Type type)
		{
			foreach (Component c in m_Components)
				if (!IsNull(c) && type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public Component GetComponent(Type type)
		{
			Component c = GetComponentNoAdd(type);
			// Only on placeholder objects, a missing concrete type is added here and returned.
			// Unity's GetComponent never adds a component and gives null instead. m_AutoAdded
			// allows this only once per type, so a type that was added and later destroyed gives
			// null on the next look-up.
			if (c == null && m_IsPlaceholder && !m_Destroyed && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
			{
				if (m_AutoAdded == null) m_AutoAdded = new HashSet<Type>();
				if (m_AutoAdded.Add(type))
					c = AddComponent(type);
			}
			return c;
		}

		public T GetComponent<T>()
		{
			Component c = GetComponent(typeof(T));
			return c == null ? default(T) : (T)(object)c;
		}

		internal Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in m_Components)
				if (!IsNull(c) && type.IsInstanceOfType(c))
					list.Add(c);
			return list.ToArray();
		}

		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			if (includeInactive || activeInHierarchy)
			{
				Component c = GetComponentNoAdd(type);
				if (c != null) return c;
			}
			foreach (Transform child in m_Transform.m_Children.ToArray())
			{
				Component c = child.gameObject.GetComponentInChildren(type, includeInactive);
				if (c != null) return c;
			}
			return null;
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			Component c = GetComponentInChildren(typeof(T), includeInactive);
			return c == null ? default(T) : (T)(object)c;
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(type, includeInactive, list);
			return list.ToArray();
		}

		private void CollectInChildren(Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !activeInHierarchy) return;
			list.AddRange(GetComponents(type));
			foreach (Transform child in m_Transform.m_Children.ToArray())
				child.gameObject.CollectInChildren(type, includeInactive, list);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> list = new List<T>();
			foreach (Component c in GetComponentsInChildren(typeof(T), includeInactive))
				list.Add((T)(object)c);
			return list.ToArray();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_Transform; t != null; t = t.parent)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				Component c = t.gameObject.GetComponentNoAdd(type);
				if (c != null) return c;
			}
			return null;
		}

		public T GetComponentInParent<T>()
		{
			Component c = GetComponentInParent(typeof(T));
			return c == null ? default(T) : (T)(object)c;
		}

		// ---- messages ----

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		// Calls the method of that name (public or not) on every MonoBehaviour of this object.
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in m_Components.ToArray())
			{
				if (!(c is MonoBehaviour) || IsNull(c)) continue;
				MethodInfo m = Lifecycle.FindMessageMethod(c.GetType(), methodName, value);
				if (m == null) continue;
				received = true;
				object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
				Lifecycle.Call(c, m, args);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}
}
