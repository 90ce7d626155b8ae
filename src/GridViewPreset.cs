/*
 * Builds a GridViewSetting for the given prefab and parent and fills in the layout of the chosen
 * preset. Both presets set the same grid: five columns of 120 by 120 cells, 5 padding each way and
 * 10 overflow.
 */
using UnityEngine;

/// <summary>
/// The grid layouts the bag pages share (columns, cell size, spacing).
/// </summary>
public static class GridViewPreset
{
	public enum Type
	{
		HERO_BASIC,
		EQUIPMENT_BASIC
	}

	public static GridViewSetting GetPreset(Type type, GameObject gridViewObjectPrefab, RectTransform parent_RT)
	{
		GridViewSetting setting = new GridViewSetting(gridViewObjectPrefab, parent_RT);
		// An unlisted type returns the setting as its constructor made it.
		switch (type)
		{
			case Type.HERO_BASIC:
				setting.columns = 5;
				setting.defaultCellSize = new Vector2(120f, 120f);
				setting.objectsPaddingX = 5f;
				setting.objectsPaddingY = 5f;
				setting.SetOverflow(10f, 10f);
				break;
			case Type.EQUIPMENT_BASIC:
				setting.columns = 5;
				setting.defaultCellSize = new Vector2(120f, 120f);
				setting.objectsPaddingX = 5f;
				setting.objectsPaddingY = 5f;
				setting.SetOverflow(10f, 10f);
				break;
		}
		return setting;
	}
}
