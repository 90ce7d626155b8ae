// Stand-in for 2D Toolkit's tk2dTileMap as this game extended it ("ForSmartCity" lookups, tile
// type checks). Nothing is drawn: the map is a grid of tile ids (what the scene's tile map asset
// would hold) and the TileInfo of each id. It lives in src/ (not stubs/Plugins) because its
// checks use the game's own Stage.TileType.
using UnityEngine;
using tk2dRuntime.TileMap;

public class tk2dTileMap : MonoBehaviour
{
	/// <summary>Tiles across and down.</summary>
	public int width;
	public int height;
	/// <summary>Size of one tile in the map's local units.</summary>
	public Vector3 tileSize = new Vector3(1f, 1f, 0f);
	/// <summary>Local position of the lower left corner of tile (0, 0).</summary>
	public Vector3 tileOrigin;
	/// <summary>Tile id per cell, row by row from the bottom row (index x + y * width); -1 is no tile.</summary>
	public int[] tiles = new int[0];
	/// <summary>The TileInfo of each tile id.</summary>
	public TileInfo[] tileInfo = new TileInfo[0];

	/// <summary>
	/// The id of the tile under a world position, or -1 off the map or on an empty cell.
	/// </summary>
	public int GetTileIdAtPositionForSmartCity(Vector3 position)
	{
		Vector3 local = transform.InverseTransformPoint(position) - tileOrigin;
		if (tileSize.x == 0f || tileSize.y == 0f)
			return -1;
		int x = Mathf.FloorToInt(local.x / tileSize.x);
		int y = Mathf.FloorToInt(local.y / tileSize.y);
		if (x < 0 || y < 0 || x >= width || y >= height)
			return -1;
		int index = x + y * width;
		if (tiles == null || index >= tiles.Length)
			return -1;
		return tiles[index];
	}

	/// <summary>
	/// The TileInfo of a tile id, or null for -1 or an id without data.
	/// </summary>
	public TileInfo GetTileInfoForTileId(int tileId)
	{
		if (tileInfo == null || tileId < 0 || tileId >= tileInfo.Length)
			return null;
		return tileInfo[tileId];
	}

	/// <summary>
	/// A randomly placed object (bomb ...) may not land in sea or lava. The map edge is checked
	/// by the caller.
	/// </summary>
	public bool ValidPositionForRandomObject(Vector3 position)
	{
		return !IsSeaOrLava(position);
	}

	/// <summary>
	/// A teleport or summon base may not be placed in sea or lava.
	/// </summary>
	public bool validPositionForUseMoveSkill(Vector3 position)
	{
		return !IsSeaOrLava(position);
	}

	private bool IsSeaOrLava(Vector3 position)
	{
		TileInfo info = GetTileInfoForTileId(GetTileIdAtPositionForSmartCity(position));
		return info != null && (info.type == Stage.TileType.SEA || info.type == Stage.TileType.LAVA);
	}
}
