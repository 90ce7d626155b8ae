using System.Collections.Generic;
using UnityEngine.EventSystems;

/// <summary>
/// Input holds: while an animation or a request runs, its owner holds the input so that no tap
/// lands halfway. A hold is an (owner, key) pair; input is blocked while any is held. Popup holds
/// block the popups' buttons as well.
/// </summary>
public static class EventSystemManager
{
	static readonly HashSet<KeyValuePair<object, string>> holds = new HashSet<KeyValuePair<object, string>>();
	static readonly HashSet<KeyValuePair<object, string>> popupHolds = new HashSet<KeyValuePair<object, string>>();

	/// <summary>True while anything holds the input.</summary>
	public static bool isHolding { get { return holds.Count > 0 || popupHolds.Count > 0; } }
	public static bool isPopupHolding { get { return popupHolds.Count > 0; } }

	public static void AddHold(object owner, string key = "")
	{
		holds.Add(new KeyValuePair<object, string>(owner, key ?? string.Empty));
		Refresh();
	}

	public static void RemoveHold(object owner, string key = "")
	{
		holds.Remove(new KeyValuePair<object, string>(owner, key ?? string.Empty));
		Refresh();
	}

	public static void AddPopupHold(object owner, string key = "")
	{
		popupHolds.Add(new KeyValuePair<object, string>(owner, key ?? string.Empty));
		Refresh();
	}

	public static void RemovePopupHold(object owner, string key = "")
	{
		popupHolds.Remove(new KeyValuePair<object, string>(owner, key ?? string.Empty));
		Refresh();
	}

	/// <summary>Drops every hold (a scene change ends whatever held the input).</summary>
	public static void Clear()
	{
		holds.Clear();
		popupHolds.Clear();
		Refresh();
	}

	// The event system a hold turned off: a disabled one is no longer EventSystem.current.
	static EventSystem heldEventSystem;

	static void Refresh()
	{
		EventSystem eventSystem = EventSystem.current;
		if (eventSystem == null)
			eventSystem = heldEventSystem;
		if (eventSystem != null)
			eventSystem.enabled = !isHolding;
		heldEventSystem = isHolding ? eventSystem : null;
	}
}
