using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Routes events by type name to listening GameObjects. A listener is a GameObject and the name
/// of a method that one of its components has; dispatching sends the event to that method.
/// Listeners whose GameObject has been destroyed are dropped.
/// </summary>
public class EventManager
{
	class Listener
	{
		public GameObject target;
		public string method;
	}

	static EventManager instance;

	Dictionary<string, List<Listener>> listeners = new Dictionary<string, List<Listener>>();

	public static EventManager GetInstance()
	{
		if (instance == null)
			instance = new EventManager();
		return instance;
	}

	/// <summary>Registers target's method for type. Each call adds a registration, so a pair added twice is called twice.</summary>
	public void addEventListener(string type, GameObject target, string method)
	{
		if (type == null || target == null || string.IsNullOrEmpty(method))
			return;
		List<Listener> list;
		if (!listeners.TryGetValue(type, out list))
		{
			list = new List<Listener>();
			listeners[type] = list;
		}
		list.Add(new Listener { target = target, method = method });
	}

	/// <summary>Removes every listener of type that target registered.</summary>
	public void removeEventListener(string type, GameObject target)
	{
		List<Listener> list;
		if (type != null && listeners.TryGetValue(type, out list))
			list.RemoveAll(l => l.target == null || l.target == target);
	}

	/// <summary>Removes every registration of target, for all types.</summary>
	public static void RemoveAllEventListeners(GameObject target)
	{
		foreach (List<Listener> list in GetInstance().listeners.Values)
			list.RemoveAll(l => l.target == null || l.target == target);
	}

	/// <summary>
	/// Sends e to each listener of e.type, in the order they registered. A copy of the list is
	/// walked, so a listener may add or remove listeners while it handles the event.
	/// </summary>
	public void dispatchEvent(CustomEvent e)
	{
		if (e == null || e.type == null)
			return;
		List<Listener> list;
		if (!listeners.TryGetValue(e.type, out list))
			return;
		list.RemoveAll(l => l.target == null);
		foreach (Listener l in list.ToArray())
		{
			if (l.target == null)
				continue;
			l.target.SendMessage(l.method, e, SendMessageOptions.DontRequireReceiver);
		}
	}
}
