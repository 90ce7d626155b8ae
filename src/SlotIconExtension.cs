using System.Collections.Generic;

/// <summary>
/// Helpers on collections of slot icons.
/// </summary>
public static class SlotIconExtension
{
	/// <summary>
	/// Unloads every icon of the list and empties it.
	/// </summary>
	public static void UnloadAll(this List<SlotIcon> slotIcons)
	{
		foreach (SlotIcon slotIcon in slotIcons)
		{
			if (slotIcon != null)
			{
				slotIcon.Unload();
			}
		}
		slotIcons.Clear();
	}
}
